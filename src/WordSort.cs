/*
 * Runs a drill over one lesson's questions using static state shared by all callers. InitWord
 * copies the lesson's question ids into per-session counters and a shuffled queue; SetResult
 * records an answer against the question at currentQueueId, may re-queue it, and advances; the
 * count methods measure what remains of the queue. InitWord must run before the other methods,
 * since the queue and lesson start unset. Counters are kept twice: per session in tmpQuestionList
 * and on the lesson's own entries.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/*
 * 排序算法
 * */
public class WordSort
{
    //错题队列
    static List<int> QuestionQueue;
    
    //问题队列总数
    public static int QueueNum()
    {
        // Counts queue slots, including repeats added by SetResult, not distinct questions.
        return QuestionQueue.Count; 
    }
    //单词错误数
    public static int GetTmpWrong()
    {
        // These three getters read the current question's session counters and need currentQueueId
        // to be inside the queue.
        return GetTmpQuestion(QuestionQueue[currentQueueId]).Wrong;
    }
    
    //单词正确数
    public static int GetTmpRight()
    {
        return GetTmpQuestion(QuestionQueue[currentQueueId]).Right;
    }

    //超时数
    public static int GetTmpOvertime()
    {
        return GetTmpQuestion(QuestionQueue[currentQueueId]).Overtime;
    }

    //错误单词数
    public static int WrongNum()
    {
        //刚刚进来就点击了回题,则是最后一题
        if (currentQueueId >= QuestionQueue.Count)
        {
            return 0;
        }
        List<int> tmplist = new List<int>();
        // Counts each distinct id still waiting from the current position whose session record has
        // any wrong or overtime answer; tmplist keeps ids already counted.
        for (int i = currentQueueId; i < QuestionQueue.Count; i++)
        {
            bool flag = false;
            foreach (int n in tmplist)
            {
                if (n == QuestionQueue[i])
                {
                    flag = true;
                }
            }
            if (!flag)
                if (GetTmpQuestion(QuestionQueue[i]).Wrong!=0||GetTmpQuestion(QuestionQueue[i]).Overtime!=0)
                    tmplist.Add(QuestionQueue[i]);
        }

        return tmplist.Count;

    }
    //正确单词数
    public static int RightNum()
    {
        //刚刚进来就点击了回题,则是最后一题
        if (currentQueueId >= QuestionQueue.Count)
        {
            return tmpQuestionList.Count;
        }
        List<int> tmplist = new List<int>();
        // A session question counts as right once its id no longer appears anywhere in the rest of
        // the queue.
        foreach (Global.TinyQuestionInfo l in tmpQuestionList)
        {
            bool flag = false;
            for (int i = currentQueueId; i < QuestionQueue.Count; i++)
            {
                if (QuestionQueue[i] == l.QuestionId)
                {
                    flag = true;
                }
            }
            if (!flag)
                tmplist.Add(l.QuestionId);
        }

        return tmplist.Count;
    }
    public static int RESULT_RIGHT = 1;
    public static int RESULT_WRONG = 2;
    public static int RESULT_OVERTIME = 3;
    /// <summary>
    /// Index into QuestionQueue of the question being asked; reaching the queue's length means the
    /// drill is finished.
    /// </summary>
    static int currentQueueId = 0;
    static Global.LessonInfo currentLesson = null;
    /// <summary>
    /// Per-session copies of the lesson's questions, rebuilt by InitWord as new objects holding
    /// only the id, while the lesson's own entries keep their counts.
    /// </summary>
    public static List<Global.TinyQuestionInfo> tmpQuestionList = new List<Global.TinyQuestionInfo>();
    static System.Random rand = new System.Random();
    static int MemoryEngine = 0;

    /*
     * 初始化Lesson
     * @param [in] l - 当前lesson
     * @return 成功为0
     * */
    public static int InitWord(Global.LessonInfo l)
    {
        currentQueueId = 0;
        currentLesson = l;
        tmpQuestionList = new List<Global.TinyQuestionInfo>();
        foreach (Global.TinyQuestionInfo q in currentLesson.QuestionList)
        {
            Global.TinyQuestionInfo t = new Global.TinyQuestionInfo();
            t.QuestionId = q.QuestionId;
            Global.Log("question id:" + t.QuestionId.ToString());
            tmpQuestionList.Add(t);
        }
        System.Random r = new System.Random();
        QuestionQueue = new List<int>();
        foreach (Global.TinyQuestionInfo q in currentLesson.QuestionList)
        {
            // Inserting each id at a random index from 0 to the current count yields a random
            // order of all lesson questions.
            QuestionQueue.Insert(r.Next(QuestionQueue.Count + 1), q.QuestionId);
        }
        return 0;

    }
    /*
     * 获取总题数
     * @return 题数
     * */
    public static int GetQuestionNum()
    {
        return currentLesson.QuestionList.Count;
    }

    /*
     * 获取问题的静态信息
     * @param [in] questionId - 小问题的id
     * @return 问题的信息
     * */
    public static Global.QuestionInfo GetQuestion(int questionId)
    {
        foreach (Global.QuestionInfo q in Global.QuestionList)
        {
            if (q.QuestionId == questionId)
            {
                return q;
            }
        }
        return null;
    }

    /*
     * 按题号获取小问题
     * @param [in] Num - 序号
     * @return 小问题
     * */
    public static Global.QuestionInfo GetQuestionByNum(int Num)
    {
        // Num is a queue position, not a question id.
        return GetQuestion(QuestionQueue[Num]);

    }

    /*
     * 获取当前的问题
     * @return 问题
     * */
    public static Global.QuestionInfo GetCurrent()
    {
        if (currentQueueId >= QuestionQueue.Count)
        {
            return null;
        }
        return GetQuestion(QuestionQueue[currentQueueId]);
    }

    /*
     * 获取前一个的问题
     * 
     * @return 问题
     * */
    public static Global.QuestionInfo GetPrev()
    {
        // Returns null at the start of the queue, when there is no earlier question.
        if (currentQueueId -1>= QuestionQueue.Count||currentQueueId-1 < 0)
        {
            return null;
        }
        return GetQuestion(QuestionQueue[currentQueueId-1]);
    }

    /*
     * 获取前一个的知识点
     * 
     * @return 知识点
     * */
    public static List<Global.KnowledgeInfo>GetPrePoint()
    {
        if (currentQueueId == 0)
        {
            return new List<Global.KnowledgeInfo>();
        }
        return GetQuestion(QuestionQueue[currentQueueId-1]).PointList;
    }

    /*
     * 获取问题的动态信息
     * @param [in] questionId - 小问题的id
     * @return 问题的信息
     * */
    public static Global.TinyQuestionInfo GetTmpQuestion(int QuestionId)
    {
        foreach (Global.TinyQuestionInfo q in tmpQuestionList)
        {
            if (q.QuestionId == QuestionId)
            {
                return q;
            }
        }
        return null;

    }

    //获取问题的动态信息里的静态信息
    public static Global.TinyQuestionInfo GetLessonQuestion(int QuestionId)
    {
        // Searches the lesson's own entries, which InitWord does not reset, so their counts add up
        // across calls to InitWord.
        foreach (Global.TinyQuestionInfo q in currentLesson.QuestionList)
        {
            if (q.QuestionId == QuestionId)
            {
                return q;
            }
        }
        return null;

    }
    

    //设置结果
    public static int SetResult(int result)
    {
        // A right answer bumps the session, lesson-question and lesson totals; any result other
        // than the three constants only advances.
        if (result == RESULT_RIGHT)
        {
            GetTmpQuestion(QuestionQueue[currentQueueId]).Right++;
            GetLessonQuestion(QuestionQueue[currentQueueId]).Right++;
            currentLesson.Right++;
        }
        else if (result == RESULT_WRONG || result == RESULT_OVERTIME)
        {
            if (result == RESULT_WRONG)
            {
                GetTmpQuestion(QuestionQueue[currentQueueId]).Wrong++;
                GetLessonQuestion(QuestionQueue[currentQueueId]).Wrong++;
                currentLesson.Wrong++;
            }
            else if (result == RESULT_OVERTIME)
            {
                GetTmpQuestion(QuestionQueue[currentQueueId]).Overtime++;
                GetLessonQuestion(QuestionQueue[currentQueueId]).Overtime++;
                currentLesson.Overtime++;
            }

            // Wrong is read after its increment, so wrong answers one to three re-queue the
            // question and the fourth does not, while an overtime re-queues it as long as Wrong is
            // at most 3.
            if (GetTmpQuestion(QuestionQueue[currentQueueId]).Wrong <= 3)
            {
                System.Random r = new System.Random();
                // Random.Next excludes its upper bound, so the copy lands at an index from
                // currentQueueId+1 to Count-1; with queue [5,7,9] and a wrong on 5 it goes to
                // index 1 or 2. When the current question is last, both bounds equal Count and it
                // is appended.
                QuestionQueue.Insert(r.Next(currentQueueId+1, QuestionQueue.Count), QuestionQueue[currentQueueId]);
            }
        }
        currentQueueId++;
        return 0;
    }

    public static int GetComplete()
    {
        List<int> tmplist = new List<int>();
        for(int i=currentQueueId;i<QuestionQueue.Count;i++)
        {
            if (!tmplist.Contains(QuestionQueue[i]))
            {
                tmplist.Add(QuestionQueue[i]);
            }
        }
        // Lesson size minus distinct ids still queued: with four questions and [7,5,7] left, it
        // returns 2.
        return currentLesson.QuestionList.Count-tmplist.Count;
    }

    public static int GetQueueId()
    {
        // One-based position for display.
        return currentQueueId+1;
    }

}
