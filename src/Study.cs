/*
 * Runs one lesson's study session as a Unity screen. Start finds the current lesson, has WordSort
 * build its question queue, wires every button, starts downloading explanation videos and then
 * waits on the tip panel. StartStudy shows the question WordSort reports as current, either as a
 * fill-in sentence typed on the on-screen or hardware keyboard or as a four-way choice, and starts
 * the SecCount countdown. Each answer path (ClickChoice, OnClick, OnCant, Timeout) stops the
 * countdown, records a result through WordSort.SetResult and fades in the Next button, which calls
 * StartStudy again. When no question is current, SaveLesson moves the lesson to its next box,
 * posts the record and reloads the book record.
 */
using System;
using Ionic.Zlib;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using RenderHeads.Media.AVProVideo;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// Scene controller that holds all per-question state. Start and HideAll use every
/// inspector-assigned panel, button and text directly, so all of these fields must be set in the
/// scene.
/// </summary>
public class Study : MonoBehaviour
{
    /// <summary>
    /// Panels switched on and off by HideAll and the answer paths. pTip carries the start prompt
    /// that Start shows, and pResult is shown once WordSort has no current question.
    /// </summary>
    public GameObject pQuit;
    public GameObject pTip;
    public GameObject pChoice;
    public GameObject pResult;
    public GameObject pExplain;
    public GameObject pScore;
    public GameObject pBlankSen;
    public GameObject pAnswer;
    //声音
    private int KeySoundFileId;
    //视频组件
    public MediaPlayer _mediaPlayer;
    /// <summary>
    /// Shortcut used by StartPlay and OnVideoCloseClick so that both act on the same player
    /// instance.
    /// </summary>
    public MediaPlayer PlayingPlayer { get { return _mediaPlayer; } }
    /// <summary>
    /// Relative paths passed to OpenVideoFromFile are resolved against
    /// Application.persistentDataPath. DownVideo writes its files under persistentDataPath/video,
    /// so StartPlay only needs to pass "video/&lt;name&gt;.mp4".
    /// </summary>
    private RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation _location = RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.RelativeToPersistentDataFolder;
    //界面UI组件
    public Button bQuit, bQuitYes, bQuitNo, bNext, bVideoClose;
    public GameObject pVideo;
    public Text tVideo;
    public Button bInfo;
    public Text tInfoIntro;
    public GameObject pInfo;
    public Button bTipOk, bTipBack;
    public Button bResult;
    public Button bChoiceA, bChoiceB, bChoiceC, bChoiceD;
    public Text tChoiceA, tChoiceB, tChoiceC, tChoiceD;
    public Text tBlankSen, tBlankTip;
    public Image iAnswer;
    /// <summary>
    /// tSec shows the countdown, tContent the sentence being filled and tContentUnder the underline
    /// layer drawn beneath it. The tScore texts and tProgress are rewritten by RefreshPanel.
    /// </summary>
    public Text tSec, tContent, tContentUnder, tInfo, tResult, tExplain, tInfoExplain, tScoreTotal, tScoreRight, tScoreWrong, tProgress, tAnswer;
    /// <summary>
    /// Progress bar. RefreshPanel sets its fillAmount to completed/total questions.
    /// </summary>
    public ProceduralImage iProgress;
    public Button bCant;
    /// <summary>
    /// Scroll content that holds the knowledge-point items built by AddPointItem. OnInfoClick sets
    /// its height to the final PointListHeight so that every item can be scrolled into view.
    /// </summary>
    public GameObject nvPoint;
    /// <summary>
    /// On-screen keyboard. Start scales it to the screen, and it is shown only while a fill-in
    /// question is open.
    /// </summary>
    public GameObject pBoard;
    //键盘按钮
    public Button bA, bB, bC, bD, bE, bF, bG, bH, bI, bJ, bK, bL, bM, bN, bO, bP, bQ, bR, bS, bT, bU, bV, bW, bX, bY, bZ, bBackspace;
    //问题类型索引
    private int StudyStatus;
    /// <summary>
    /// Values of StudyStatus. INIT is used before the first question and briefly inside FillRight
    /// and FillWrong. BLANK means typed keys are accepted, CHOICE means the four options are open,
    /// and RESULT lasts from an answer until Next is pressed. Update reads keys only in BLANK, and
    /// Timeout branches on BLANK versus CHOICE.
    /// </summary>
    private const int STUDY_STATUS_INIT = 0;
    private const int STUDY_STATUS_BLANK = 1;
    private const int STUDY_STATUS_CHOICE = 2;
    private const int STUDY_STATUS_RESULT = 3;
    //音效
    public AudioSource KeyDownAudio, RightAudio, WrongAudio;
    //键盘输入标记
    private string originContent = "";
    /// <summary>
    /// The question text with bracket markers dropped and every letter that was inside brackets
    /// turned into '_'. Wrong attempts reset fillContent to this value, and Backspace compares
    /// against it to find typed letters.
    /// </summary>
    private string originFillContent = "";
    /// <summary>
    /// Working copy of originFillContent whose underscores OnClick fills one letter at a time. For
    /// well-formed bracket pairs it has the same length as originFillContent and originContent, so
    /// index i lines up across all three strings.
    /// </summary>
    private string fillContent = "";
    /// <summary>
    /// Replacement texts for '[' and ']'. StartStudy picks one or two asterisks on each side at
    /// random, so the brackets survive in the text, and the matching underscore counts go into
    /// fillCharLeft and fillCharRight.
    /// </summary>
    private string fillLeft = "";
    private string fillRight = "";
    private string fillCharLeft = "";
    private string fillCharRight = "";
    /// <summary>
    /// Number of complete but wrong spellings of the current fill-in question. The third one ends
    /// the question through FillWrong.
    /// </summary>
    private int fillErrorTimes;
    //输入记录
    private int currentIndexOfSen;
    /// <summary>
    /// Ascending positions of '[' (senStartIndex) and ']' (senEndIndex) in the rewritten question
    /// text. The n-th entries of the two lists are taken as one pair.
    /// </summary>
    private List<int> senStartIndex = new List<int>();
    private List<int> senEndIndex = new List<int>();
    public Button bError;
    public GameObject pError;
    public Button bErrorOk, bErrorCancel;
    public Text tErrorPost, tErrorInfo, tErrorVer;
    public InputField iErrorInfo;
    //变量
    private int tmpTime, tmpRight, tmpWrong;
    /// <summary>
    /// Countdown length in seconds: 30 normally, and 60 when the question content is longer than 80
    /// characters.
    /// </summary>
    private const int WAIT_SEC = 30;
    private const int WAIT_SEC_LONG = 60;
    /// <summary>
    /// Seconds left on the countdown. SecCount decrements it and calls Timeout when it reaches 0.
    /// </summary>
    private int RemainSec;
    /// <summary>
    /// The lesson whose id matches Global.User.CurrentLessonId. Start keeps the last such entry in
    /// Global.LessonList. SaveLesson changes its BoxId and StudyLoop in place.
    /// </summary>
    private Global.LessonInfo currentLesson;
    /// <summary>
    /// Names of the videos DownVideo should fetch. The first question's videos are added first, so
    /// they download before the videos for the rest of the lesson.
    /// </summary>
    private List<string> VideoList = new List<string>();
    /// <summary>
    /// Target path for CreatFile. DownVideo sets it before each request, and CreatFile reads it
    /// after the request completes.
    /// </summary>
    public static FileInfo file ;
    /// <summary>
    /// 0 while pInfo is hidden and 1 while it is shown. OnInfoClick flips it.
    /// </summary>
    private int ShowInfo;
    /// <summary>
    /// Running downward offset used to stack point items in nvPoint. OnInfoClick resets it to 0,
    /// and AddPointItem adds each item's height to it.
    /// </summary>
    private float PointListHeight;

    void Start()
    {
        // Creates a 16-stream native audio pool and loads the key click sound once. OnClick plays
        // KeySoundFileId on every letter and on Backspace.
        AndroidNativeAudio.makePool(16);
        KeySoundFileId = AndroidNativeAudio.load("KeyDown.mp3");
        float tmpRatio = 0.5625f;
        float tmpSize = 1.34f;
        // Scale = width / (height × 0.5625) × 1.34. For 1080×1920 this is 1080 / 1080 × 1.34 =
        // 1.34, and for 1080×2400 it is 1080 / 1350 × 1.34 ≈ 1.07, so taller screens get a smaller
        // keyboard.
        float tmpScale = Screen.width / (1f * Screen.height * tmpRatio) * tmpSize;
        Debug.Log("tmpS " + tmpSize.ToString() + "fscale " + tmpScale.ToString() + " Width " + Screen.width.ToString() + " Height " + Screen.height.ToString());
        pBoard.GetComponent<RectTransform>().localScale = new Vector3(tmpScale, tmpScale, 1.0f);
        pScore.SetActive(false);

        // The loop does not break, so if several lessons share the id, the last one wins.
        foreach (Global.LessonInfo l in Global.LessonList)
        {
            if (l.LessonId == Global.User.CurrentLessonId)
            {
                currentLesson = l;
            }
        }
        // Builds the question queue for this lesson. Every later WordSort call in this class reads
        // from that queue.
        WordSort.InitWord(currentLesson);
        StudyStatus = STUDY_STATUS_INIT;

        // With no questions the scene returns to Main before any listener is attached or any
        // download starts.
        if (WordSort.GetQuestionNum() == 0)
        {
            Global.Log("Study QuestionList error - num = 0!");
            Application.LoadLevel("Main");
            return;
        }
        bQuit.onClick.AddListener(OnQuitClick);
        bQuitYes.onClick.AddListener(OnQuitYesClick);
        bQuitNo.onClick.AddListener(OnQuitNoClick);
        bTipOk.onClick.AddListener(OnTipOkClick);
        bTipBack.onClick.AddListener(OnTipBackClick);
        bError.onClick.AddListener(OnErrorClick);
        bErrorOk.onClick.AddListener(OnErrorOkClick);
        bErrorCancel.onClick.AddListener(OnErrorCancelClick);
        bInfo.onClick.AddListener(OnInfoClick);
        bResult.onClick.AddListener(OnResultClick);
        bCant.onClick.AddListener(OnCant);
        bNext.onClick.AddListener(OnNextClick);
        bVideoClose.onClick.AddListener(OnVideoCloseClick);

        bChoiceA.onClick.AddListener(OnChoiceAClick);
        bChoiceB.onClick.AddListener(OnChoiceBClick);
        bChoiceC.onClick.AddListener(OnChoiceCClick);
        bChoiceD.onClick.AddListener(OnChoiceDClick);
        // Each letter button sends its lowercase ASCII code to OnClick, the same path that keys
        // typed on a hardware keyboard take through Update.
        bA.onClick.AddListener(OnAClick);
        bB.onClick.AddListener(OnBClick);
        bC.onClick.AddListener(OnCClick);
        bD.onClick.AddListener(OnDClick);
        bE.onClick.AddListener(OnEClick);
        bF.onClick.AddListener(OnFClick);
        bG.onClick.AddListener(OnGClick);
        bH.onClick.AddListener(OnHClick);
        bI.onClick.AddListener(OnIClick);
        bJ.onClick.AddListener(OnJClick);
        bK.onClick.AddListener(OnKClick);
        bL.onClick.AddListener(OnLClick);
        bM.onClick.AddListener(OnMClick);
        bN.onClick.AddListener(OnNClick);
        bO.onClick.AddListener(OnOClick);
        bP.onClick.AddListener(OnPClick);
        bQ.onClick.AddListener(OnQClick);
        bR.onClick.AddListener(OnRClick);
        bS.onClick.AddListener(OnSClick);
        bT.onClick.AddListener(OnTClick);
        bU.onClick.AddListener(OnUClick);
        bV.onClick.AddListener(OnVClick);
        bW.onClick.AddListener(OnWClick);
        bX.onClick.AddListener(OnXClick);
        bY.onClick.AddListener(OnYClick);
        bZ.onClick.AddListener(OnZClick);
        bBackspace.onClick.AddListener(OnBackspaceClick);
        tErrorVer.text = "Version " + Global.MajorVer.ToString() + "." + Global.MinorVer.ToString() + "." + Global.RevisionVer.ToString();
        // Starts from a blank question area. Only pTip is shown at the end of Start.
        HideAll();
        VideoList.Clear();
        // Videos for the first question's knowledge points are queued first. This loop does not
        // check for duplicates.
        foreach (Global.KnowledgeInfo k in WordSort.GetQuestionByNum(0).PointList)
        {
            foreach (string s in GetVideoName(k))
            {
                VideoList.Add(s);
            }

        }
        // Adds the videos of every question in the lesson, skipping names already queued, so each
        // of these is fetched at most once.
        foreach (Global.TinyQuestionInfo q in currentLesson.QuestionList)
        {
            foreach (Global.KnowledgeInfo p in Global.GetQuestion(q.QuestionId).PointList)
            {
                foreach (string t in GetVideoName(p))
                {
                    if (!VideoList.Contains(t))
                    {
                        VideoList.Add(t);
                    }
                }
            }
        }
        // Downloads run while the user reads the tip panel. The session itself begins only in
        // OnTipOkClick.
        StartCoroutine(DownVideo());
        tInfo.text = "当前课本题目总数为" + WordSort.GetQuestionNum().ToString() + "\n是否开始学习?";
        pTip.SetActive(true);
    }

    /// <summary>
    /// Fetches each queued video that has no local copy, one request at a time, into
    /// persistentDataPath/video/&lt;name&gt;.mp4. A request that returns an error writes no file,
    /// and the loop moves on to the next name.
    /// </summary>
    IEnumerator DownVideo()
    {
        // Creates the directory before any write, because FileInfo.Create does not create missing
        // parent folders.
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/video"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/video");
        }
        foreach (string videoName in VideoList)
        {
            if (!System.IO.File.Exists(Application.persistentDataPath + "/video/" + videoName + ".mp4"))
            {
                // Sets the static target before yielding. CreatFile takes its path from this field
                // rather than from a parameter.
                file =new System.IO.FileInfo(Application.persistentDataPath + "/video/" + videoName + ".mp4");
                WWW www = new WWW(Global.VoiceServer + videoName + ".mp4");
                yield return www;
                // Only a completed request with no error text is written to disk, so a partial or
                // failed response never creates a file that OnVideoPoint would try to play.
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    CreatFile(www.bytes);
                }
            }
        }

    }

    /// <summary>
    /// Creates or truncates the file at the static file path and writes all of the bytes. This runs
    /// synchronously on the main thread, so the WaitForDown poll cannot see a half-written file.
    /// </summary>
    public static void CreatFile(Byte[] bytes){
        FileStream fs = file.Create();
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();
        fs.Dispose();
    }



    /// <summary>
    /// The letter handlers A to Z map to 97 to 122, the ASCII codes of 'a' to 'z', which is the
    /// range OnClick accepts.
    /// </summary>
    private void OnAClick()
    {
        OnClick(97);
    }
    private void OnBClick()
    {
        OnClick(98);
    }
    private void OnCClick()
    {
        OnClick(99);
    }
    private void OnDClick()
    {
        OnClick(100);
    }
    private void OnEClick()
    {
        OnClick(101);
    }
    private void OnFClick()
    {
        OnClick(102);
    }
    private void OnGClick()
    {
        OnClick(103);
    }
    private void OnHClick()
    {
        OnClick(104);
    }
    private void OnIClick()
    {
        OnClick(105);
    }
    private void OnJClick()
    {
        OnClick(106);
    }
    private void OnKClick()
    {
        OnClick(107);
    }
    private void OnLClick()
    {
        OnClick(108);
    }
    private void OnMClick()
    {
        OnClick(109);
    }
    private void OnNClick()
    {
        OnClick(110);
    }
    private void OnOClick()
    {
        OnClick(111);
    }
    private void OnPClick()
    {
        OnClick(112);
    }
    private void OnQClick()
    {
        OnClick(113);
    }
    private void OnRClick()
    {
        OnClick(114);
    }
    private void OnSClick()
    {
        OnClick(115);
    }
    private void OnTClick()
    {
        OnClick(116);
    }
    private void OnUClick()
    {
        OnClick(117);
    }
    private void OnVClick()
    {
        OnClick(118);
    }
    private void OnWClick()
    {
        OnClick(119);
    }
    private void OnXClick()
    {
        OnClick(120);
    }
    private void OnYClick()
    {
        OnClick(121);
    }
    private void OnZClick()
    {
        OnClick(122);
    }
    /// <summary>
    /// Backspace is sent as 8, which OnClick handles by clearing the last typed letter.
    /// </summary>
    private void OnBackspaceClick()
    {
        OnClick(8);
    }
    /// <summary>
    /// Appends to the list every index at which charBrack occurs in strSen, in ascending order. The
    /// list is not cleared here, so StartStudy clears both lists before calling this.
    /// </summary>
    private void GetIndexOfSen(List<int> strSenLeftIndex, string strSen, char charBrack)
    {
        for (int i = 0; i < strSen.Length; ++i)
        {
            if (strSen[i] == charBrack)
            {
                strSenLeftIndex.Add(i);
            }
        }
        return;
    }

    /// <summary>
    /// Redraws the progress bar and the score texts from WordSort and the tmp counters. For
    /// example, 3 of 12 questions complete gives "3/12" and fillAmount 0.25. Start leaves the scene
    /// when the total is 0, so the division has a non-zero divisor.
    /// </summary>
    private void RefreshPanel()
    {
        tProgress.text = "总进度  " + WordSort.GetComplete().ToString() + "/" + WordSort.GetQuestionNum().ToString();
        iProgress.fillAmount = (float)WordSort.GetComplete() / WordSort.GetQuestionNum();
        tScoreTotal.text = "本题出现第" + tmpTime.ToString() + "次";
        tScoreRight.text = "正确次数 " + tmpRight.ToString();
        tScoreWrong.text = "错误次数 " + tmpWrong.ToString();
    }

    /// <summary>
    /// Shows the next question, or the lesson summary when WordSort has none left. Each new
    /// question begins from HideAll, so earlier answer panels do not linger.
    /// </summary>
    private void StartStudy()
    {
        HideAll();
        if (WordSort.GetCurrent() != null)
        {
            // Counts the current appearance. With 1 wrong, 2 right and 0 overtime answers this is
            // appearance 4, and timeouts are shown as wrong answers.
            tmpTime = WordSort.GetTmpWrong() + WordSort.GetTmpRight() + WordSort.GetTmpOvertime() + 1;
            tmpRight = WordSort.GetTmpRight();
            tmpWrong = WordSort.GetTmpWrong() + WordSort.GetTmpOvertime();

            RefreshPanel();
            // Prepares the error-report prompt for the question about to be shown, so OnErrorClick
            // can open it at any time.
            tErrorInfo.text = "当前题目为：\r\n《" + Global.GetBookById(Global.User.CurrentBookId).BookName + "》\r\n课程编号 #" + currentLesson.LessonNumber.ToString() + " " + currentLesson.LessonName + "\r\n题目编号 #" + WordSort.GetCurrent().QuestionId.ToString() + "\r\n\n您是否确定本题存在错误？";
            tInfoExplain.text = WordSort.GetCurrent().Explain;
            Global.Log("question id: " + WordSort.GetCurrent().QuestionId.ToString() + " - Content:" + WordSort.GetCurrent().Content + " - point" + WordSort.GetCurrent().PointList.Count.ToString());
            // QuestionType 0 is a fill-in question. Any higher value is a choice question, and the
            // value is the number (1 to 4) of the correct option.
            if (WordSort.GetCurrent().QuestionType == 0)
            {
                StudyStatus = STUDY_STATUS_BLANK;
                // Range(0, 2) is a float, so values above 1 come up about half the time. These
                // pick two asterisks instead of one on each side, independently.
                float randomValue = UnityEngine.Random.Range(0f, 2f);
                Debug.Log("####WordSort.GetCurrent()  " + randomValue.ToString());
                if (randomValue > 1)
                {
                    fillLeft = "**[";
                    fillCharLeft = "__";
                }
                else
                {
                    fillLeft = "*[";
                    fillCharLeft = "_";
                }
                randomValue = UnityEngine.Random.Range(0f, 2f);
                Debug.Log("####WordSort.GetCurrent()  " + randomValue.ToString());
                if (randomValue > 1)
                {
                    fillRight = "]**";
                    fillCharRight = "__";
                }
                else
                {
                    fillRight = "]*";
                    fillCharRight = "_";
                }
                // Clears all fill-in state from the previous question before the text is rebuilt.
                tContent.text = "";
                originFillContent = "";
                fillContent = "";
                tContentUnder.text = "";
                fillErrorTimes = 0;
                senStartIndex.Clear();
                senEndIndex.Clear();
                try
                {
                    // Keeps the brackets but surrounds them with asterisks. For example, "I [am]
                    // here" with "*[" and "]**" becomes "I *[am]** here", with '[' at index 3 and
                    // ']' at index 6.
                    string tmpContent = WordSort.GetCurrent().Content.Replace("[", fillLeft).Replace("]", fillRight);
                    GetIndexOfSen(senStartIndex, tmpContent, '[');
                    GetIndexOfSen(senEndIndex, tmpContent, ']');
                    currentIndexOfSen = 0;
                    int iS = 0;
                    // Walks the text pair by pair. It copies text up to each '[', skips the '[',
                    // hides the letters up to the matching ']', then skips the ']'. The example
                    // above becomes "I *__** here".
                    while (iS < senStartIndex.Count)
                    {
                        while (currentIndexOfSen < senStartIndex[iS])
                        {
                            originFillContent += tmpContent[currentIndexOfSen].ToString();
                            tContentUnder.text += tmpContent[currentIndexOfSen].ToString();
                            Debug.Log("originFillContent + " + tmpContent[currentIndexOfSen].ToString());
                            currentIndexOfSen++;
                        }
                        currentIndexOfSen++;

                        while (currentIndexOfSen < senEndIndex[iS])
                        {
                            // Only letters are hidden. Spaces, apostrophes and other non-letters
                            // inside the brackets stay visible and need no typing.
                            if (Global.IsLetter(tmpContent[currentIndexOfSen].ToString()))
                            {
                                originFillContent += "_";
                                tContentUnder.text += "<color='#223263'>_</color>";
                                Debug.Log("originFillContent + _");
                            }
                            else
                            {
                                originFillContent += tmpContent[currentIndexOfSen].ToString();
                                tContentUnder.text += tmpContent[currentIndexOfSen].ToString();
                                Debug.Log("originFillContent + " + tmpContent[currentIndexOfSen].ToString());
                            }
                            currentIndexOfSen++;
                        }
                        currentIndexOfSen++;
                        iS++;
                    }
                    // Copies whatever follows the last ']'.
                    while (currentIndexOfSen < tmpContent.Length)
                    {
                        originFillContent += tmpContent[currentIndexOfSen].ToString();
                        tContentUnder.text += tmpContent[currentIndexOfSen].ToString();
                        Debug.Log("originFillContent + " + tmpContent[currentIndexOfSen].ToString());
                        currentIndexOfSen++;
                    }
                    // In the underline layer the asterisks also become underscores, so the blank
                    // area looks like one continuous line.
                    tContentUnder.text = tContentUnder.text.Replace("*", "<color='#223263'>_</color>");
                    // The expected answer, which is the rewritten text without brackets, for
                    // example "I *am** here". OnClick compares against it case-insensitively.
                    originContent = tmpContent.Replace("]", "").Replace("[", "");
                    // Underscores and asterisks are wrapped in color tags so that only the typed
                    // letters stand out above the underline layer.
                    tContent.text = originFillContent.Replace("_", "<color='#FFFFFF'>_</color>").Replace("*", "<color='#FFFFFF'>*</color>");
                    fillContent = originFillContent;

                    currentIndexOfSen = 0;
                    tContent.gameObject.SetActive(true);
                    tContentUnder.gameObject.SetActive(true);
                    pAnswer.gameObject.SetActive(true);
                    bCant.gameObject.SetActive(true);
                    bNext.gameObject.SetActive(false);
                    tAnswer.text = "您有三次填空机会";
                    iAnswer.gameObject.SetActive(false);
                    // ChoiceA and ChoiceB serve here as an optional hint and an optional extra
                    // sentence. If neither is present, twolines stays 1 and the sentence gets a
                    // taller area (415 instead of 220) and a larger font.
                    int twolines = 1;
                    if (WordSort.GetCurrent().ChoiceA != "")
                    {
                        tBlankTip.text = WordSort.GetCurrent().ChoiceA;
                        tBlankTip.gameObject.SetActive(true);
                        twolines = 0;
                    }
                    else
                    {
                        tBlankTip.gameObject.SetActive(false);
                    }
                    if (WordSort.GetCurrent().ChoiceB != "")
                    {
                        twolines = 0;
                        tBlankSen.text = WordSort.GetCurrent().ChoiceB;
                        pBlankSen.gameObject.SetActive(true);
                    }
                    else
                    {
                        pBlankSen.gameObject.SetActive(false);
                    }
                    if (twolines == 0)
                    {
                        tContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 220);
                        tContentUnder.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 220);

                        // Long sentences of 80 characters or more drop one font step (40 to 30, or
                        // 50 to 40) so they fit the area chosen above.
                        if (originFillContent.Length >= 80)
                        {
                            tContent.fontSize = 30;
                            tContentUnder.fontSize = 30;
                        }
                        else
                        {
                            tContent.fontSize = 40;
                            tContentUnder.fontSize = 40;
                        }
                    }
                    else if (twolines == 1)
                    {
                        if (originFillContent.Length >= 80)
                        {
                            tContent.fontSize = 40;
                            tContentUnder.fontSize = 40;
                        }
                        else
                        {
                            tContent.fontSize = 50;
                            tContentUnder.fontSize = 50;
                        }
                        tContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 415);
                        tContentUnder.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 415);
                    }
                    pBoard.SetActive(true);
                }
                catch (Exception e)
                {
                    Global.Error("SetWord" + e);
                }
            }
            else if (WordSort.GetCurrent().QuestionType >= 1)
            {
                StudyStatus = STUDY_STATUS_CHOICE;
                tContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 415);
                tContent.text = WordSort.GetCurrent().Content;
                if (tContent.text.Length >= 80)
                {
                    tContent.fontSize = 40;
                }
                else
                {
                    tContent.fontSize = 50;
                }
                tContent.gameObject.SetActive(true);
                tChoiceA.text = WordSort.GetCurrent().ChoiceA;
                tChoiceB.text = WordSort.GetCurrent().ChoiceB;
                tChoiceC.text = WordSort.GetCurrent().ChoiceC;
                tChoiceD.text = WordSort.GetCurrent().ChoiceD;
                pChoice.SetActive(true);
                // Re-enables the buttons that ClickChoice disabled on the previous choice
                // question.
                bChoiceA.enabled = true;
                bChoiceB.enabled = true;
                bChoiceC.enabled = true;
                bChoiceD.enabled = true;
            }
            // The length is measured on the raw content, brackets included. An 81-character
            // sentence gets 60 seconds, and one of exactly 80 gets 30.
            if (WordSort.GetCurrent().Content.Length > 80)
            {
                tSec.text = WAIT_SEC_LONG.ToString();
                RemainSec = WAIT_SEC_LONG;
            }
            else
            {
                tSec.text = WAIT_SEC.ToString();
                RemainSec = WAIT_SEC;
            }
            tSec.gameObject.SetActive(true);
            // Started by name so that the StopCoroutine("SecCount") calls in the answer paths can
            // stop it.
            StartCoroutine("SecCount");
        }
        else
        {
            // No current question means the lesson is finished. The summary shows the total number
            // of questions and WordSort.QueueNum.
            tResult.text = "当前课本所有题目学习完毕!\n"               + "总计" + WordSort.GetQuestionNum().ToString() + "道题目" + "\n您做完这一课总共做了" + WordSort.QueueNum().ToString() + "遍\n";
            bResult.gameObject.SetActive(false);
            pResult.SetActive(true);
            // Stops the countdown, any video download and any fade still running before the save
            // starts.
            StopAllCoroutines();
            StartCoroutine(SaveLesson());
        }
    }

    /// <summary>
    /// Advances the lesson's box and saves it to the server, then reloads the book record. The
    /// result button appears after both requests succeed, or at once when the save fails.
    /// </summary>
    IEnumerator SaveLesson()
    {
        // Box order: INIT, ALL and WHITE move to YELLOW, then YELLOW goes to GREEN, GREEN to BLUE
        // and BLUE to PURPLE. PURPLE wraps back to YELLOW and adds one to StudyLoop. Any other
        // BoxId is left unchanged.
        if (currentLesson.BoxId == Global.INITBOX || currentLesson.BoxId == Global.ALLBOX || currentLesson.BoxId == Global.WHITEBOX)
        {
            currentLesson.BoxId = Global.YELLOWBOX;
        }
        else if (currentLesson.BoxId == Global.YELLOWBOX)
        {
            currentLesson.BoxId = Global.GREENBOX;
        }
        else if (currentLesson.BoxId == Global.GREENBOX)
        {
            currentLesson.BoxId = Global.BLUEBOX;
        }
        else if (currentLesson.BoxId == Global.BLUEBOX)
        {
            currentLesson.BoxId = Global.PURPLEBOX;
        }
        else if (currentLesson.BoxId == Global.PURPLEBOX)
        {
            currentLesson.BoxId = Global.YELLOWBOX;
            ++currentLesson.StudyLoop;
        }
        // Valid time is the whole number of seconds since OnTipOkClick. For example, a start at
        // 12.4 and an end at 312.9 give 300.
        EndTime = Time.time;
        Global.User.ValidSecToday = Convert.ToInt32(Math.Floor(EndTime - StartTime));
        // The day's click total is the sum of right and wrong clicks. Timeouts are counted
        // separately in OuttimeTimesToday.
        Global.User.ClickTimesToday = Global.User.WrongClickToday + Global.User.RightClickToday;
        WWW www = Global.SaveLessonRecord(currentLesson);
        yield return www;
        // If the save request fails, the result button is shown so the user can leave, and the day
        // counters keep their values.
        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
            bResult.gameObject.SetActive(true);
            yield break;
        }
        Global.Log("SaveLessonRecord return - " + www.text);
        JSONNode JsonData = JSON.Parse(www.text.Trim());
        // Totals are copied only when error is 0, save_status is 0 or 1, and stat_total has
        // entries. Otherwise the user's totals keep their previous values.
        if (JsonData["error"].AsInt == 0)
        {
            if (JsonData["save_status"].AsInt == 1 || JsonData["save_status"].AsInt == 0)
            {
                if (JsonData["stat_total"].Count != 0)
                {
                    Global.User.CompleteQuestion = JsonData["stat_total"]["complete_question"].AsInt;
                    Global.User.CompleteLesson = JsonData["stat_total"]["complete_lesson"].AsInt;
                    Global.User.StudySecTotal = JsonData["stat_total"]["study_sec"].AsInt;
                    Global.User.ValidSecTotal = JsonData["stat_total"]["valid_sec"].AsInt;
                    Global.User.ClickTimesTotal = JsonData["stat_total"]["click_times"].AsInt;
                    Global.User.RightClickTotal = JsonData["stat_total"]["right_click"].AsInt;
                    Global.User.WrongClickTotal = JsonData["stat_total"]["wrong_click"].AsInt;
                    Global.User.OuttimeTimesTotal = JsonData["stat_total"]["outtime_times"].AsInt;

                }
            }
        }
        // Once the save request itself succeeded, the day counters are cleared whatever the JSON
        // contained.
        Global.User.ValidSecToday = 0;
        Global.User.RightClickToday = 0;
        Global.User.WrongClickToday = 0;
        Global.User.OuttimeTimesToday = 0;
        Global.User.ClickTimesToday = 0;
        // Reloads the whole book record so other scenes see the updated lesson box. bResult
        // appears only after this request succeeds and LoadBookRecord returns something other than
        // -1.
        String url = Global.Server + "userstudy.php";
        JSONStr par = new JSONStr();
        par.Add("act", "load");
        par.Add("id", Global.User.UserId.ToString());
        par.Add("pwd", Global.User.PassWord);
        par.Add("book", Global.User.CurrentBookId.ToString());
        Global.Log("LoadAndQuit:" + url);
        www = Global.POST(url, par);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        Global.Log("LoadAndQuit Return:" + www.text);
        if (Global.LoadBookRecord(www.text) == -1)
        {
            yield break;
        }
        bResult.gameObject.SetActive(true);
    }

    private void OnChoiceAClick()
    {
        ClickChoice(1);
    }
    private void OnChoiceBClick()
    {
        ClickChoice(2);
    }
    private void OnChoiceCClick()
    {
        ClickChoice(3);
    }
    private void OnChoiceDClick()
    {
        ClickChoice(4);
    }
    /// <summary>
    /// id is the option pressed, 1 to 4 for A to D. The answer is right when id equals
    /// QuestionType.
    /// </summary>
    private void ClickChoice(int id)
    {
        // Stops the countdown first, so Timeout cannot also record a result for this question.
        StopCoroutine("SecCount");
        tExplain.text = WordSort.GetCurrent().Explain;
        tInfoExplain.text = WordSort.GetCurrent().Explain;
        pExplain.SetActive(true);
        tSec.gameObject.SetActive(false);
        string tmpContent = "";
        // Picks the text of the correct option, so it can be shown whether the answer was right or
        // wrong.
        switch (WordSort.GetCurrent().QuestionType)
        {
            case 1:
                tmpContent = WordSort.GetCurrent().ChoiceA;
                break;
            case 2:
                tmpContent = WordSort.GetCurrent().ChoiceB;
                break;
            case 3:
                tmpContent = WordSort.GetCurrent().ChoiceC;
                break;
            case 4:
                tmpContent = WordSort.GetCurrent().ChoiceD;
                break;
        }
        // Recomputes the counts before SetResult changes them. The increments below then add this
        // answer, so RefreshPanel shows the new totals.
        tmpTime = WordSort.GetTmpWrong() + WordSort.GetTmpRight() + WordSort.GetTmpOvertime() + 1;
        tmpRight = WordSort.GetTmpRight();
        tmpWrong = WordSort.GetTmpWrong() + WordSort.GetTmpOvertime();

        if (WordSort.GetCurrent().QuestionType == id)
        {
            bCant.gameObject.SetActive(false);
            iAnswer.overrideSprite = Resources.Load<Sprite>("ui/Success Icon");
            RightAudio.Play();
            tmpRight++;
            WordSort.SetResult(WordSort.RESULT_RIGHT);
            Global.User.RightClickToday++;
            tmpContent = "正确，答案为：\n" + tmpContent;
        }
        else
        {
            bCant.gameObject.SetActive(false);
            iAnswer.overrideSprite = Resources.Load<Sprite>("ui/Error");
            WrongAudio.Play();
            WordSort.SetResult(WordSort.RESULT_WRONG);
            tmpWrong++;
            Global.User.WrongClickToday++;
            tmpContent = "错误，答案为：\n" + tmpContent;
        }
        tAnswer.text = tmpContent;

        // Disables all four buttons so that repeated taps cannot record a second result.
        bChoiceA.enabled = false;
        bChoiceB.enabled = false;
        bChoiceC.enabled = false;
        bChoiceD.enabled = false;
        pChoice.gameObject.SetActive(false);
        pAnswer.gameObject.SetActive(true);
        bQuit.gameObject.SetActive(true);
        bInfo.gameObject.SetActive(true);
        StudyStatus = STUDY_STATUS_RESULT;
        bNext.gameObject.SetActive(false);
        // The Next button fades in after 0.9 seconds instead of appearing at once.
        StartCoroutine(WaitAndShowBInfo(0.9f));
        RefreshPanel();
    }
    /// <summary>
    /// With RemainSec 30, this shows 30 down to 1, holding each for one second, and then calls
    /// Timeout. If RemainSec starts at 0, Timeout is called at once.
    /// </summary>
    private IEnumerator SecCount()    {
        Global.Log("SecCount" + RemainSec.ToString());
        while (RemainSec != 0)
        {
            tSec.text = RemainSec.ToString();
            RemainSec--;
            yield return new WaitForSeconds(1f);
        }
        Timeout();
    }
    private void OnNextClick()
    {
        StartStudy();
    }
    /// <summary>
    /// Toggles the knowledge-point panel. Opening it destroys the items tagged niVideoPoint from
    /// the last opening and rebuilds them from WordSort.GetPrePoint. It then sizes nvPoint to the
    /// stacked height. The second Image under bInfo takes the plus or minus icon.
    /// </summary>
    private void OnInfoClick()
    {
        if (ShowInfo == 0)
        {
            pInfo.SetActive(true);
            GameObject[] pointItemArray = GameObject.FindGameObjectsWithTag("niVideoPoint");
            foreach (GameObject pointItem in pointItemArray)
            {
                Destroy(pointItem);
            }
            PointListHeight = 0;
            for (int i = 0; i < WordSort.GetPrePoint().Count; i++)
            {
                AddPointItem(i, WordSort.GetPrePoint()[i]);
            }
            nvPoint.GetComponent<RectTransform>().sizeDelta = new Vector2(nvPoint.GetComponent<RectTransform>().sizeDelta.x, PointListHeight);
            ShowInfo = 1;
            bInfo.GetComponentsInChildren<Image>()[1].overrideSprite = Resources.Load<Sprite>("ui/bInfo1");
            tInfoIntro.text = "点击减号回到学习界面";
        }
        else
        {
            pInfo.SetActive(false);
            ShowInfo = 0;
            bInfo.GetComponentsInChildren<Image>()[1].overrideSprite = Resources.Load<Sprite>("ui/bInfo0");
            tInfoIntro.text = "点击加号显示知识点详解";
        }
    }
    /// <summary>
    /// Opens a blank error form and also toggles the info panel through OnInfoClick.
    /// </summary>
    private void OnErrorClick()
    {
        iErrorInfo.text = "";
        pError.SetActive(true);
        bErrorCancel.gameObject.SetActive(true);
        bErrorOk.gameObject.SetActive(true);
        tErrorPost.gameObject.SetActive(false);
        OnInfoClick();
    }
    private void OnErrorCancelClick()
    {
        pError.SetActive(false);
    }
    private void OnErrorOkClick()
    {
        StartCoroutine(PostError());
    }
    /// <summary>
    /// Sends the user's error description with the book, lesson and question ids and the app
    /// version. The question id comes from WordSort.GetPrev.
    /// </summary>
    private IEnumerator PostError()
    {
        // An empty or whitespace-only description is rejected before any request is made.
        if (iErrorInfo.text.Trim() == "")
        {
            tErrorPost.text = "请输入问题描述";
            tErrorPost.gameObject.SetActive(true);
            yield break;
        }
        // Hides both buttons while the request runs, so the form cannot be sent twice. Both
        // failure branches show them again.
        bErrorCancel.gameObject.SetActive(false);
        bErrorOk.gameObject.SetActive(false);
        tErrorPost.gameObject.SetActive(true);
        string content = " 《" + Global.GetBookById(Global.User.CurrentBookId).BookName + "》 #" + currentLesson.LessonNumber.ToString() + " " + currentLesson.LessonName + " - BookId " + Global.User.CurrentBookId.ToString() + " LessonId " + currentLesson.LessonId.ToString() + " QuestionId " + WordSort.GetPrev().QuestionId.ToString();
        String url = Global.Server + "userconfig.php";
        JSONStr par = new JSONStr();
        content = content + " +++" + iErrorInfo.text;
        par.Add("act", "error");
        par.Add("id", Global.User.UserId.ToString());
        par.Add("pwd", Global.User.PassWord);
        // The whole content string is URL-escaped because it holds book names, spaces and the
        // user's free text.
        par.Add("content", WWW.EscapeURL(content + "+++ Version " + Global.MajorVer.ToString() + "." + Global.MinorVer.ToString() + "." + Global.RevisionVer.ToString() + " " + Global.Platform));
        Global.Log("ConnectCheck:" + url);
        WWW www = Global.POST(url, par);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
            bErrorCancel.gameObject.SetActive(true);
            bErrorOk.gameObject.SetActive(true);
            tErrorPost.text = "网络错误，请重试";
            yield break;
        }
        Global.Log("ConnectCheck return - " + www.text);
        JSONNode JsonData = JSON.Parse(www.text.Trim());
        if (JsonData["error"].AsInt != 0)
        {
            bErrorCancel.gameObject.SetActive(true);
            bErrorOk.gameObject.SetActive(true);
            // Shows the server's own info message when it reports an error. The form stays open.
            tErrorPost.text = JsonData["info"];
            yield break;
        }
        pError.SetActive(false);
    }

    /// <summary>
    /// The session clock starts here, not in Start, so the time spent on the tip panel is not
    /// counted by SaveLesson.
    /// </summary>
    private void OnTipOkClick()
    {
        pTip.SetActive(false);
        StartTime = Time.time;
        pScore.SetActive(true);
        Debug.Log("##########Start Time " + StartTime.ToString());
        StartStudy();
    }
    private void OnTipBackClick()
    {
        Application.LoadLevel("Main");
    }
    private void OnResultClick()
    {
        Application.LoadLevel("Main");
    }
    /// <summary>
    /// Giving up on a fill-in question counts as a wrong answer through FillWrong, which also
    /// reveals the full sentence.
    /// </summary>
    private void OnCant()
    {
        WrongAudio.Play();
        pAnswer.gameObject.SetActive(true);
        tAnswer.text = "不会拼";
        bCant.gameObject.SetActive(false);
        iAnswer.overrideSprite = Resources.Load<Sprite>("ui/Error");
        iAnswer.gameObject.SetActive(true);
        FillWrong();
        bNext.gameObject.SetActive(false);
        StartCoroutine(WaitAndShowBInfo(0.9f));
    }
    //退出学习按钮
    private void OnQuitClick()
    {
        pQuit.SetActive(true);
    }
    private void OnQuitYesClick()
    {
        Application.LoadLevel("Main");
    }
    /// <summary>
    /// Closing the quit dialog also toggles the info panel.
    /// </summary>
    private void OnQuitNoClick()
    {
        pQuit.SetActive(false);
        OnInfoClick();
    }

    private void OnVideoCloseClick()
    {
        // Stops the name-started wait for a download and then the player, so a download that
        // finishes later does not reopen playback.
        StopCoroutine("WaitForDown");
        PlayingPlayer.Control.Stop();
        pVideo.SetActive(false);
    }


    /// <summary>
    /// Tween length in seconds and easing name for the Next button fade. WaitAndShowBInfo sets
    /// easeType to "easeInQuad" before its first tween.
    /// </summary>
    private float animaTime = 0.5f;
    private string easeType = "easeOutQuint";
    /// <summary>
    /// After the delay, makes the Next button's first text, its first image and its second image
    /// fully transparent, then activates it. Two iTween value tweens then raise their alpha to 1
    /// over animaTime through the callbacks below. A negative delay leaves the button hidden.
    /// </summary>
    public IEnumerator WaitAndShowBInfo(float second = 0.9f)
    {
        if (second < 0)
        {
            yield break;
        }
        yield return new WaitForSeconds(second);
        easeType = "easeInQuad";
        bNext.GetComponentsInChildren<Text>()[0].color = new Color(1, 1, 1, 0.0f);
        bNext.GetComponentsInChildren<Image>()[0].color = new Color(1, 1, 1, 0f);
        bNext.GetComponentsInChildren<Image>()[1].color = new Color(64.0f / 255, 191.0f / 255, 1f, 0.0f);
        bNext.gameObject.SetActive(true);
        iTween.ValueTo(bNext.gameObject, iTween.Hash("from", new Color(1, 1, 1, 0.0f), "to", new Color(1, 1, 1, 1), "time", animaTime, "onupdatetarget", this.gameObject,
                "onupdate", "ButtonBakTextFadeIn", "easetype", easeType));
        iTween.ValueTo(bNext.gameObject, iTween.Hash("from", new Color(64.0f / 255, 191.0f / 255, 1f, 0.0f), "to", new Color(64.0f / 255, 191.0f / 255, 1f, 1f), "time", animaTime, "onupdatetarget", this.gameObject,
                "onupdate", "ButtonFadeIn", "easetype", easeType));
    }

    //底 纯色不透明度的接口
    public void ButtonFadeIn(Color color)
    {
        // Tween callback that sets the button's second image, which fades in with its own color.
        bNext.GetComponentsInChildren<Image>()[1].color = color;
    }
    /// <summary>
    /// Tween callback that fades the first image and the label together with one color.
    /// </summary>
    public void ButtonBakTextFadeIn(Color color)
    {
        bNext.GetComponentsInChildren<Image>()[0].color = color;
        bNext.GetComponentsInChildren<Text>()[0].color = color;
    }

    /// <summary>
    /// Ends the current question when the countdown runs out and records it as overtime. A fill-in
    /// question reveals the full sentence and hides the keyboard. A choice question shows the
    /// correct option for QuestionType 1 to 4.
    /// </summary>
    private void Timeout()
    {
        Global.Log("Timeout()");
        StopCoroutine("SecCount");
        WrongAudio.Play();
        if (StudyStatus == STUDY_STATUS_BLANK)
        {
            tContent.text = originContent.Replace("*", "<color='#FFFFFF'>*</color>");
            tContentUnder.gameObject.SetActive(true);
            iAnswer.overrideSprite = Resources.Load<Sprite>("ui/Error");
            iAnswer.gameObject.SetActive(true);
            bCant.gameObject.SetActive(false);
            tAnswer.text = "时间到，您没能正确填写";
            pBoard.SetActive(false);
            bNext.gameObject.SetActive(false);
            StartCoroutine(WaitAndShowBInfo(0.9f));
        }
        else if (StudyStatus == STUDY_STATUS_CHOICE)
        {
            if (WordSort.GetCurrent().QuestionType == 1)
            {
                tAnswer.text = "超时，正确答案：\n" + WordSort.GetCurrent().ChoiceA;
            }
            else if (WordSort.GetCurrent().QuestionType == 2)
            {
                tAnswer.text = "超时，正确答案：\n" + WordSort.GetCurrent().ChoiceB;
            }
            else if (WordSort.GetCurrent().QuestionType == 3)
            {
                tAnswer.text = "超时，正确答案：\n" + WordSort.GetCurrent().ChoiceC;
            }
            else if (WordSort.GetCurrent().QuestionType == 4)
            {
                tAnswer.text = "超时，正确答案：\n" + WordSort.GetCurrent().ChoiceD;
            }
            iAnswer.overrideSprite = Resources.Load<Sprite>("ui/Error");
            iAnswer.gameObject.SetActive(true);
            bCant.gameObject.SetActive(false);
            bNext.gameObject.SetActive(false);
            StartCoroutine(WaitAndShowBInfo(0.9f));
        }
        // Counts are read before SetResult, and tmpWrong is raised by hand afterwards, because
        // overtimes are shown as wrong answers.
        tmpTime = WordSort.GetTmpWrong() + WordSort.GetTmpRight() + WordSort.GetTmpOvertime() + 1;
        tmpRight = WordSort.GetTmpRight();
        tmpWrong = WordSort.GetTmpWrong() + WordSort.GetTmpOvertime();

        tExplain.text = WordSort.GetCurrent().Explain;
        // pChoice is hidden in both branches. For a fill-in question it is already hidden.
        pChoice.SetActive(false);
        pExplain.SetActive(true);
        Global.User.OuttimeTimesToday++;
        WordSort.SetResult(WordSort.RESULT_OVERTIME);
        tmpWrong++;
        pAnswer.gameObject.SetActive(true);
        bQuit.gameObject.SetActive(true);
        tSec.gameObject.SetActive(false);
        bInfo.gameObject.SetActive(true);
        StudyStatus = STUDY_STATUS_RESULT;
        RefreshPanel();
    }
    /// <summary>
    /// Records a correct fill-in answer, stops the countdown and shows the explanation. It also
    /// hides the keyboard and sets StudyStatus to RESULT, so Update stops forwarding keys. The
    /// callers set the answer text and icon themselves.
    /// </summary>
    private void FillRight()
    {
        Global.Log("FilRight()");
        tmpTime = WordSort.GetTmpWrong() + WordSort.GetTmpRight() + WordSort.GetTmpOvertime() + 1;
        tmpRight = WordSort.GetTmpRight();
        tmpWrong = WordSort.GetTmpWrong() + WordSort.GetTmpOvertime();
        tContentUnder.gameObject.SetActive(true);
        StudyStatus = STUDY_STATUS_INIT;
        StopCoroutine("SecCount");
        tExplain.text = WordSort.GetCurrent().Explain;
        pExplain.SetActive(true);
        WordSort.SetResult(WordSort.RESULT_RIGHT);
        Global.User.RightClickToday++;
        tmpRight++;
        StudyStatus = STUDY_STATUS_RESULT;
        RefreshPanel();
        pAnswer.gameObject.SetActive(true);
        bQuit.gameObject.SetActive(true);
        tSec.gameObject.SetActive(false);
        bInfo.gameObject.SetActive(true);
        pBoard.SetActive(false);
    }
    /// <summary>
    /// Records a wrong fill-in answer, whether from three failed spellings or from OnCant. It shows
    /// the full sentence in tContent, and otherwise it shuts the question down the same way
    /// FillRight does.
    /// </summary>
    private void FillWrong()
    {
        Global.Log("FillWrong()");
        tmpTime = WordSort.GetTmpWrong() + WordSort.GetTmpRight() + WordSort.GetTmpOvertime() + 1;
        tmpRight = WordSort.GetTmpRight();
        tmpWrong = WordSort.GetTmpWrong() + WordSort.GetTmpOvertime();
        StudyStatus = STUDY_STATUS_INIT;
        StopCoroutine("SecCount");
        tContentUnder.gameObject.SetActive(true);
        tContent.text = originContent.Replace("*", "<color='#FFFFFF'>*</color>");
        tExplain.text = WordSort.GetCurrent().Explain;
        pExplain.SetActive(true);
        Global.User.WrongClickToday++;
        tmpWrong++;
        WordSort.SetResult(WordSort.RESULT_WRONG);
        StudyStatus = STUDY_STATUS_RESULT;
        RefreshPanel();
        pAnswer.gameObject.SetActive(true);
        bQuit.gameObject.SetActive(true);
        tSec.gameObject.SetActive(false);
        bInfo.gameObject.SetActive(true);
        pBoard.SetActive(false);
    }

    /// <summary>
    /// Hides the question area, the answer panels and the info and quit panels. bNext, pResult,
    /// pScore, pTip and pVideo are left as they are.
    /// </summary>
    private void HideAll()
    {
        pQuit.SetActive(false);
        pInfo.SetActive(false);
        pChoice.SetActive(false);
        pBoard.SetActive(false);
        bInfo.gameObject.SetActive(false);
        bQuit.gameObject.SetActive(false);
        pAnswer.gameObject.SetActive(false);
        pExplain.SetActive(false);
        tSec.gameObject.SetActive(false);
        tContent.gameObject.SetActive(false);
        tContentUnder.gameObject.SetActive(false);
        tBlankTip.gameObject.SetActive(false);
        pBlankSen.SetActive(false);
    }

    /// <summary>
    /// Handles hardware keys only while a fill-in question is open. Only the first character typed
    /// in a frame is used.
    /// </summary>
    private void Update()
    {
        if (StudyStatus == STUDY_STATUS_BLANK)
        {
            if (Input.inputString != "")
            {
                int c = Input.inputString[0];
                Global.Log("Update Studystate STUDY_STATUS_BLANK input is not null" + c.ToString());
                // Upper-case letters are folded to lower case, for example 'A' (65) + 32 = 97 =
                // 'a', so they follow the same path as the on-screen keys.
                if ('A' <= c && c <= 'Z')
                {
                    c += 'a' - 'A';
                }
                if ('a' <= c && c <= 'z')
                {
                    OnClick(c);
                }
                else if (c == 8)
                {
                    OnClick(c);
                }
                else if (c == 32)
                { //空格
                    Global.Log("Update Studystate STUDY_STATUS_BLANK - press space");
                    Global.Log("tContent.text:" + tContent.text);
                }
                else if (c == 13)
                {   //回车
                    Global.Log("Update Studystate STUDY_STATUS_BLANK - press return");
                    // With Global.DebugMode set to 1, Return marks the question right without
                    // typing it.
                    if (Global.DebugMode == 1)
                    {
                        pAnswer.gameObject.SetActive(true);
                        bCant.gameObject.SetActive(false);
                        tAnswer.text = "正确";
                        iAnswer.overrideSprite = Resources.Load<Sprite>("ui/Success Icon");
                        iAnswer.gameObject.SetActive(true);
                        RightAudio.Play();
                        FillRight();
                        tContent.text = originContent.Replace("*", "<color='#FFFFFF'>*</color>");
                        bNext.gameObject.SetActive(false);
                        StartCoroutine(WaitAndShowBInfo(0.9f));
                    }
                }
            }
            else
            {
                // The down arrow reveals the whole answer in tContent. The question stays open and
                // its countdown keeps running.
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    Global.Log("Update Studystate STUDY_STATUS_BLANK - press down");
                    tContent.text = originContent.Replace("*", "<color='#FFFFFF'>*</color>");
                    return;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    Global.Log("Update Studystate STUDY_STATUS_BLANK - press up");
                }
            }
        }
    }
    /// <summary>
    /// Returns every name in Global.VideoList whose first 11 characters equal the point's resolved
    /// id. The list is empty when GetVideoId finds no match.
    /// </summary>
    private List<string> GetVideoName(Global.KnowledgeInfo point)
    {
        List<string> videoNameList = new List<string>();
        string videoId = GetVideoId(point);
        Debug.Log("####getvideoNameId   " + videoId);
        if (videoId == "")
        {
            return videoNameList;
        }
        foreach (string name in Global.VideoList)
        {
            if (name.Substring(0, 11) == videoId)
            {
                videoNameList.Add(name);
            }
        }
        return videoNameList;
    }
    /// <summary>
    /// Builds an 11-digit id from SubId (padded to 5) and ClassId (padded to 6), then widens it
    /// until some video prefix matches. SubId 12 and ClassId 3456 give "00012003456". The fallbacks
    /// are "00012003400", then "00012000000" twice, then "00000000000" twice. The first id that
    /// matches is returned, and "" if none does.
    /// </summary>
    private string GetVideoId(Global.KnowledgeInfo point)
    {
        string videoId = point.SubId.ToString().PadLeft(5, '0') + point.ClassId.ToString().PadLeft(6, '0');
        foreach (string name in Global.VideoList)
        {
            if (name.Substring(0, 11) == videoId)
            {
                return videoId;
            }
        }
        videoId = videoId.Substring(0, videoId.Length - 2) + "00";
        foreach (string name in Global.VideoList)
        {
            if (name.Substring(0, 11) == videoId)
            {
                return videoId;
            }
        }
        videoId = videoId.Substring(0, videoId.Length - 4) + "0000";
        foreach (string name in Global.VideoList)
        {
            if (name.Substring(0, 11) == videoId)
            {
                return videoId;
            }
        }
        videoId = videoId.Substring(0, videoId.Length - 6) + "000000";
        foreach (string name in Global.VideoList)
        {
            if (name.Substring(0, 11) == videoId)
            {
                return videoId;
            }
        }
        videoId = videoId.Substring(0, videoId.Length - 8) + "00000000";
        foreach (string name in Global.VideoList)
        {
            if (name.Substring(0, 11) == videoId)
            {
                return videoId;
            }
        }

        videoId = videoId.Substring(0, videoId.Length - 10) + "0000000000";
        foreach (string name in Global.VideoList)
        {
            if (name.Substring(0, 11) == videoId)
            {
                return videoId;
            }
        }
        return "";
    }
    /// <summary>
    /// Builds one row of the info panel for a knowledge point. The point's name parts are joined
    /// with Global.GetSep, and up to three video buttons are added. The row is placed under the
    /// rows before it and PointListHeight grows by its height. With four to six name parts, the
    /// last part is shown in its own color.
    /// </summary>
    private void AddPointItem(int index, Global.KnowledgeInfo point)
    {
        GameObject newPointItem = Instantiate(Resources.Load<GameObject>("niVideoPoint"));
        newPointItem.name = "point" + index.ToString();
        List<string> pointlist = point.GetPointName(0);
        if (pointlist.Count == 1)
        {
            newPointItem.GetComponentsInChildren<Text>()[0].text = pointlist[0];
        }
        if (pointlist.Count == 2)
        {
            newPointItem.GetComponentsInChildren<Text>()[0].text = pointlist[0] + Global.GetSep(1, 0) + pointlist[1];
        }
        if (pointlist.Count == 3)
        {
            newPointItem.GetComponentsInChildren<Text>()[0].text = pointlist[0] + Global.GetSep(1, 0) + pointlist[1] + Global.GetSep(2, 0) + pointlist[2];
        }
        if (pointlist.Count == 4)
        {
            newPointItem.GetComponentsInChildren<Text>()[0].text = pointlist[0] + Global.GetSep(1, 0) + pointlist[1] + Global.GetSep(2, 0) + pointlist[2] + Global.GetSep(3, 0) + "<color=\"#9098B1\">" + pointlist[3] + "</color> ";
        }
        if (pointlist.Count == 5)
        {
            newPointItem.GetComponentsInChildren<Text>()[0].text = pointlist[0] + Global.GetSep(1, 0) + pointlist[1] + Global.GetSep(2, 0) + pointlist[2] + Global.GetSep(3, 0) + pointlist[3] + Global.GetSep(4, 0) + "<color=\"#9098B1\">" + pointlist[4] + "</color> ";
        }
        if (pointlist.Count == 6)
        {
            newPointItem.GetComponentsInChildren<Text>()[0].text = pointlist[0] + Global.GetSep(1, 0) + pointlist[1] + Global.GetSep(2, 0) + pointlist[2] + Global.GetSep(3, 0) + pointlist[3] + Global.GetSep(4, 0) + pointlist[4] + Global.GetSep(5, 0) + "<color=\"#9098B1\">" + pointlist[5] + "</color> ";
        }
        newPointItem.GetComponentsInChildren<Text>()[0].text = Global.ReplaceSpace(newPointItem.GetComponentsInChildren<Text>()[0].text);
        List<string> videoNameList = GetVideoName(point);
        if (videoNameList.Count > 0)
        {
            newPointItem.GetComponentsInChildren<Button>()[0].gameObject.SetActive(true);
            // Each lambda captures this call's videoNameList, so every row plays its own videos.
            newPointItem.GetComponentsInChildren<Button>()[0].onClick.AddListener(() =>
            {
                OnVideoPoint(videoNameList[0]);
            });
        }
        if (videoNameList.Count > 1)
        {
            newPointItem.GetComponentsInChildren<Button>()[1].gameObject.SetActive(true);
            newPointItem.GetComponentsInChildren<Button>()[1].onClick.AddListener(() =>
            {
                OnVideoPoint(videoNameList[1]);
            });
        }
        if (videoNameList.Count > 2)
        {
            newPointItem.GetComponentsInChildren<Button>()[2].gameObject.SetActive(true);
            newPointItem.GetComponentsInChildren<Button>()[2].onClick.AddListener(() =>
            {
                OnVideoPoint(videoNameList[2]);
            });

        }
        // The labels are numbered only when there are two or three videos. With one video or none,
        // the first label reads without a number.
        if (videoNameList.Count == 3)
        {
            newPointItem.GetComponentsInChildren<Text>()[1].text = "视频讲解1";
            newPointItem.GetComponentsInChildren<Text>()[2].text = "视频讲解2";
            newPointItem.GetComponentsInChildren<Text>()[3].text = "视频讲解3";
        }
        else if (videoNameList.Count == 2)
        {
            newPointItem.GetComponentsInChildren<Text>()[1].text = "视频讲解1";
            newPointItem.GetComponentsInChildren<Text>()[2].text = "视频讲解2";
        }
        else
        {
            newPointItem.GetComponentsInChildren<Text>()[1].text = "视频讲解";
        }
        // Hides the buttons beyond the number of videos, so a reused prefab never shows an
        // unconnected button.
        if (videoNameList.Count < 3)
        {
            newPointItem.GetComponentsInChildren<Button>()[2].gameObject.SetActive(false);
        }
        if (videoNameList.Count < 2)
        {
            newPointItem.GetComponentsInChildren<Button>()[1].gameObject.SetActive(false);
        }
        if (videoNameList.Count < 1)
        {
            newPointItem.GetComponentsInChildren<Button>()[0].gameObject.SetActive(false);
        }
        newPointItem.GetComponent<RectTransform>().SetParent(nvPoint.transform.GetComponent<RectTransform>(), false);
        newPointItem.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        newPointItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -PointListHeight);
        // Rows with video buttons take 123 units beyond their text height and others take 26. For
        // a text height of 60 that is 183 or 86. Text in rows without buttons is moved to y = -20.
        if (videoNameList.Count > 0)
        {
            PointListHeight += newPointItem.GetComponentsInChildren<Text>()[0].preferredHeight + 123;
        }
        else
        {
            PointListHeight += newPointItem.GetComponentsInChildren<Text>()[0].preferredHeight + 26;

            Debug.Log("######position " + newPointItem.GetComponentsInChildren<Text>()[0].rectTransform.localPosition.ToString());
            newPointItem.GetComponentsInChildren<Text>()[0].rectTransform.localPosition = new Vector2(newPointItem.GetComponentsInChildren<Text>()[0].rectTransform.localPosition.x, -20);
        }
    }
    /// <summary>
    /// Plays at once if the file is already on disk. Otherwise it waits for DownVideo, through a
    /// name-started coroutine that OnVideoCloseClick can stop.
    /// </summary>
    private void OnVideoPoint(string videoName)
    {
        pVideo.SetActive(true);
        if (System.IO.File.Exists(Application.persistentDataPath + "/video/" + videoName + ".mp4"))
        {
            StartPlay(videoName);
        }
        else
        {
            StartCoroutine("WaitForDown", videoName);
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds and shows tVideo while waiting. It ends only when the file exists or
    /// the coroutine is stopped.
    /// </summary>
    IEnumerator WaitForDown(string videoName)
    {
        tVideo.gameObject.SetActive(true);
        while (!System.IO.File.Exists(Application.persistentDataPath + "/video/" + videoName + ".mp4"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        tVideo.gameObject.SetActive(false);
        StartPlay(videoName);
    }

    /// <summary>
    /// The path is relative because _location resolves it against persistentDataPath. The final
    /// true asks AVPro to start playback once the file opens.
    /// </summary>
    private void StartPlay(string videoName)
    {
        Debug.Log("########StartPlay video file:///" + Application.persistentDataPath + "/video/" + videoName + ".mp4");
        mediaFile = "video/" + videoName + ".mp4";
        pVideo.SetActive(true);
        PlayingPlayer.OpenVideoFromFile(_location, mediaFile, true);
    }

    /// <summary>
    /// StartTime is set in OnTipOkClick and EndTime in SaveLesson. Their difference becomes
    /// ValidSecToday.
    /// </summary>
    private float StartTime = 0;
    private float EndTime = 0;
    private string mediaFile="";
    /// <summary>
    /// key is a lowercase ASCII code (97 to 122) or 8 for backspace.
    /// </summary>
    private void OnClick(int key)
    {
        // The loop fills only the first '_', but it counts every underscore, so i ends as the
        // number of blanks there were before this key. When that number is 1, the last blank has
        // just been filled and the answer is checked. When no blanks are left, the key only plays
        // its sound.
        if (key > 96 && key < 123)
        {
            int i = 0;
            AndroidNativeAudio.play(KeySoundFileId);
            currentIndexOfSen = 0;
            while (currentIndexOfSen < fillContent.Length)
            {
                if (fillContent[currentIndexOfSen] == '_')
                {
                    i++;
                    if (i == 1)
                    {
                        fillContent = fillContent.Substring(0, currentIndexOfSen) + ((char)key).ToString() + fillContent.Substring(currentIndexOfSen + 1, fillContent.Length - currentIndexOfSen - 1);
                        tContent.text = fillContent.Replace("_", "<color='#FFFFFF'>_</color>").Replace("*", "<color='#FFFFFF'>*</color>");
                    }
                }
                currentIndexOfSen++;
            }
            if (i == 1)
            {
                Global.Log("Update Check Input Text!" + fillContent + " == originContent : " + originContent);
                // The comparison ignores case. With "I *a_** here", typing 'm' gives "I *am**
                // here", which matches originContent.
                if (fillContent.ToLower() == originContent.ToLower())
                {
                    pAnswer.gameObject.SetActive(true);
                    bCant.gameObject.SetActive(false);
                    tAnswer.text = "正确";
                    iAnswer.overrideSprite = Resources.Load<Sprite>("ui/Success Icon");
                    iAnswer.gameObject.SetActive(true);
                    RightAudio.Play();
                    FillRight();
                    bNext.gameObject.SetActive(false);
                    StartCoroutine(WaitAndShowBInfo(0.9f));
                }
                else
                {
                    // The first two wrong spellings clear every letter back to originFillContent
                    // and show how many tries remain. The third one ends the question as wrong.
                    fillErrorTimes++;
                    if (fillErrorTimes == 1)
                    {
                        fillContent = originFillContent;
                        tContent.text = fillContent.Replace("_", "<color='#FFFFFF'>_</color>").Replace("*", "<color='#FFFFFF'>*</color>");
                        WrongAudio.Play();
                        pAnswer.gameObject.SetActive(true);
                        bNext.gameObject.SetActive(false);
                        bCant.gameObject.SetActive(true);
                        tAnswer.text = "错误，还有两次机会";
                        iAnswer.gameObject.SetActive(false);
                    }
                    else if (fillErrorTimes == 2)
                    {
                        fillContent = originFillContent;
                        tContent.text = fillContent.Replace("_", "<color='#FFFFFF'>_</color>").Replace("*", "<color='#FFFFFF'>*</color>");
                        WrongAudio.Play();
                        pAnswer.gameObject.SetActive(true);
                        bNext.gameObject.SetActive(false);
                        bCant.gameObject.SetActive(true);
                        tAnswer.text = "错误，还有一次机会";
                        iAnswer.gameObject.SetActive(false);
                    }
                    else if (fillErrorTimes == 3)
                    {
                        WrongAudio.Play();
                        pAnswer.gameObject.SetActive(true);
                        tAnswer.text = "三次拼写错误";
                        iAnswer.overrideSprite = Resources.Load<Sprite>("ui/Error");
                        iAnswer.gameObject.SetActive(true);
                        bCant.gameObject.SetActive(false);
                        FillWrong();
                        bNext.gameObject.SetActive(false);
                        StartCoroutine(WaitAndShowBInfo(0.9f));
                    }
                }
            }
        }
        else if (key == 8)
        {
            AndroidNativeAudio.play(KeySoundFileId);
            currentIndexOfSen = fillContent.Length - 1;
            while (currentIndexOfSen > -1)
            {
                if (fillContent[currentIndexOfSen].ToString().ToLower() != originFillContent[currentIndexOfSen].ToString().ToLower())
                {

                    fillContent = fillContent.Substring(0, currentIndexOfSen) + "_" + fillContent.Substring(currentIndexOfSen + 1, fillContent.Length - currentIndexOfSen - 1);
                    tContent.text = fillContent.Replace("_", "<color='#FFFFFF'>_</color>").Replace("*", "<color='#FFFFFF'>*</color>");
                    break;
                }
                currentIndexOfSen--;
            }
        }
    }
}
