/*
 * Unit tests of the app's static rules, run without scenes. They cover WordSort's question queue
 * and requeueing, Global.LoadBookRecord's parsing of lesson records, the numbered knowledge point
 * names, ReplaceSpace, and Main.GetStudyDays' wait per box. Each test resets the static lists it
 * depends on, or re-initialises WordSort, before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Builds lesson 7 of book 30001 with one question per given id.
    /// </summary>
    static Global.LessonInfo Lesson(params int[] questionIds)
    {
        var lesson = new Global.LessonInfo { LessonId = 7, BookId = 30001 };
        foreach (int id in questionIds) lesson.QuestionList.Add(new Global.TinyQuestionInfo { QuestionId = id });
        return lesson;
    }

    [Fact]
    public void GetSDKIntAnswersFromTheDevice()
    {
        // The test environment reports SDK level 30.
        Assert.Equal(30, Global.GetSDKInt());
    }

    [Fact]
    public void WordSortRequeuesWrongAnswersUpToItsLimit()
    {
        Global.LessonInfo lesson = Lesson(1);
        WordSort.InitWord(lesson);
        // Each wrong answer requeues the single question, so four wrongs fill the queue to 4. Past
        // that limit nothing is current, and both the lesson and the question count 4 wrongs.
        for (int i = 0; i < 4; i++) WordSort.SetResult(WordSort.RESULT_WRONG);
        Assert.Equal(4, WordSort.QueueNum());
        Assert.Null(WordSort.GetCurrent());
        Assert.Equal((4, 4), (lesson.Wrong, lesson.QuestionList[0].Wrong));

        // Timeouts do not count toward the limit, and a right answer is not asked again.
        WordSort.InitWord(lesson);
        for (int i = 0; i < 5; i++) WordSort.SetResult(WordSort.RESULT_OVERTIME);
        WordSort.SetResult(WordSort.RESULT_RIGHT);
        Assert.Equal(6, WordSort.QueueNum());
        Assert.Equal(1, WordSort.GetComplete());
    }

    [Fact]
    public void WordSortCountsCompleteQuestions()
    {
        WordSort.InitWord(Lesson(1, 2, 3));
        Assert.Equal(0, WordSort.GetComplete());
        WordSort.SetResult(WordSort.RESULT_RIGHT);
        Assert.Equal(1, WordSort.GetComplete());
        // A wrong answer on the second question requeues it, growing the queue from 3 to 4 without
        // completing it. The two following right answers then complete all three.
        WordSort.SetResult(WordSort.RESULT_WRONG);
        Assert.Equal(1, WordSort.GetComplete());
        Assert.Equal(4, WordSort.QueueNum());
        WordSort.SetResult(WordSort.RESULT_RIGHT);
        WordSort.SetResult(WordSort.RESULT_RIGHT);
        Assert.Equal(3, WordSort.GetComplete());
    }

    [Fact]
    public void LoadBookRecordAppliesKnownLessonsOnly()
    {
        Global.LessonList.Clear();
        Global.LessonList.Add(Lesson(5, 7));
        // Empty text and a nonzero error both return -1, while an empty lesson list returns 0.
        Assert.Equal(-1, Global.LoadBookRecord(""));
        Assert.Equal(-1, Global.LoadBookRecord("{\"error\":1,\"info\":\"x\"}"));
        Assert.Equal(0, Global.LoadBookRecord("{\"error\":0,\"lesson_list\":[]}"));

        // "{0}" is replaced by a lesson id. The record for unknown lesson 8 is skipped, and the
        // one for lesson 7 sets its counters and time. Status entry 9 names no question of the
        // lesson and is ignored, so questions 5 and 7 get (1,0,0) and (0,2,1).
        string record = "{\"book_id\":30001,\"lesson_id\":{0},\"box_id\":4,\"right\":3,\"wrong\":2,\"overtime\":1,\"study_time\":\"2026-03-04 05:06:07\",\"study_loop\":1,\"question_status\":\"5,1,0,0;7,0,2,1;9,9,9,9;\"}";
        Assert.Equal(0, Global.LoadBookRecord("{\"error\":0,\"lesson_list\":[" + record.Replace("{0}", "8") + "," + record.Replace("{0}", "7") + "]}"));
        Global.LessonInfo lesson = Global.LessonList.Single();
        Assert.Equal((4, 3, 2, 1, 1), (lesson.BoxId, lesson.Right, lesson.Wrong, lesson.Overtime, lesson.StudyLoop));
        Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), lesson.StudyTime);
        Assert.Equal(new[] { (1, 0, 0), (0, 2, 1) }, lesson.QuestionList.Select(q => (q.Right, q.Wrong, q.Overtime)));
    }

    [Fact]
    public void PointNamesNumberEachLevel()
    {
        Global.KnowledgeList.Clear();
        // SubId 10102 yields levels 10000, 10100 and 10102, numbered "", "1" and "1.2". ClassId
        // 10203 adds 10000 as "1.2.1", then 10200 as the unnumbered "be". It ends with an empty
        // name for 10203, which has no entry.
        foreach (var (sub, cls, content) in new[] { (10000, 0, "句法"), (10100, 0, "句子成分"), (10102, 0, "谓语"), (10102, 10000, "系动词"), (10102, 10200, "be") })
            Global.KnowledgeList.Add(new Global.KnowledgeInfo { SubId = sub, ClassId = cls, Content = content });
        Assert.Equal(new[] { "句法" }, new Global.KnowledgeInfo { SubId = 10000 }.GetPointName());
        string a = "<color='#FFFFFF'>a</color>";
        Assert.Equal(new[] { "句法", "1" + a + "句子成分", "1.2" + a + "谓语", "1.2.1" + a + "系动词", "be", "" },
            new Global.KnowledgeInfo { SubId = 10102, ClassId = 10203 }.GetPointName());
        Assert.Equal(new[] { "句法", "1" + a + "句子成分" }, new Global.KnowledgeInfo { SubId = 10100 }.GetPointName());
    }

    [Fact]
    public void ReplaceSpaceKeepsOnlySpacesBetweenLetters()
    {
        string a = "<color='#FFFFFF'>a</color>";
        // A space with a letter on both sides stays. Others, such as the one before "(" and the
        // trailing one, become the white "a" span.
        Assert.Equal("is a" + a + "(b)" + a, Global.ReplaceSpace("is a (b) "));
        Assert.Equal(a + "x" + a + a + "y", Global.ReplaceSpace(" x  y"));
        Assert.Equal("", Global.ReplaceSpace(""));
    }

    [Fact]
    public void StudyDaysWaitByBox()
    {
        // BelvotoNow fixes "now" for GetStudyDays. Studied at 23:00 the day before, boxes 2 and 3
        // wait 0 days, box 5 one and box 6 two. Studied now, box 4 waits one and box 7 none.
        Global.BelvotoNow = new DateTime(2026, 5, 10, 9, 0, 0);
        DateTime yesterday = new DateTime(2026, 5, 9, 23, 0, 0);
        Assert.Equal(0, Main.GetStudyDays(yesterday, 2));
        Assert.Equal(0, Main.GetStudyDays(yesterday, 3));
        Assert.Equal(1, Main.GetStudyDays(Global.BelvotoNow, 4));
        Assert.Equal(1, Main.GetStudyDays(yesterday, 5));
        Assert.Equal(2, Main.GetStudyDays(yesterday, 6));
        Assert.Equal(0, Main.GetStudyDays(Global.BelvotoNow, 7));
    }
}
