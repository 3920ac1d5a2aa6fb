/*
 * Runs the app's main scene. It has a five-tab bottom bar whose pages slide in and out with
 * iTween, and a home page listing the current book's lessons with their stage and wait time. It
 * also shows a lesson detail panel with knowledge points and accuracy, a grammar video list played
 * through AVProVideo with download caching, and account dialogs for password change, policy, about
 * and quit. Awake wires the scene's buttons and restores the tab stored in Global.CurMenuId; Start
 * builds tmpLessonList from Global.LessonList for the user's current book, and each list item's
 * name encodes its index into that list. User data and navigation state are read from and written
 * to the static Global class, the shared PointListHeight lays out both point rows and video rows,
 * and other features leave by loading another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.Events;
using SimpleJSON;

using System;
using System.IO;

/// <summary>
/// MonoBehaviour that owns every UI reference of the main scene; its public fields are assigned in
/// the Unity inspector and Awake uses them without null checks, so each must be linked in the
/// scene.
/// </summary>
public class Main : MonoBehaviour
{
    const float WAIT_BEFORE_QUIT = 2.5f;

    /// <summary>
    /// Read-only alias of _mediaPlayer; OnVideoClick and OnVideoOkClick go through it to open and
    /// stop videos.
    /// </summary>
    public RenderHeads.Media.AVProVideo.MediaPlayer PlayingPlayer
    {
        get { return _mediaPlayer; }
    }
    /// <summary>
    /// Visibility state of the old-password field: 1 means masked, 0 means plain text;
    /// OnPwdOldHideClick flips it together with the field's content type and eye icon, and
    /// PwdNewHide does the same for the new-password field.
    /// </summary>
    private int PwdOldHide = 1;
    private int PwdNewHide = 1;

    /***********************************************公共内容*************************/
    public Button nbHome;
    public Button nbStudy;
    public Button nbTree;
    public Button nbSetting;
    public Button nbMy;

    /***********************************************主菜单*************************/
    public Text ntLoginTitle;
    public Text ntLogin;
    public Text ntScore;
    public Text ntSchool;
    public Text ntBookName;
    public Button nbChangeBook;
    public Button nbStudyStart;

    //课程详细信息显示
    public GameObject npLessonDetail;
    public Button nbDetailOk;
    public Text tLessonDetailPoint;
    public Text tLessonDetailQuestion;
    public Text tLessonDetailTitle;
    public Text tLessonDetailTip;
    public Button nbLessonBack;//详情页面显示

    /***********************************************关于*************************/
    public Text tAboutVersion;
    public Text tAboutSoftName;

    /***********************************************我的*************************/
    public Button bUser;
    public Button bSetting;
    public Text tMyUserName;

    /***********************************************知识树*************************/
    public Button bTreeWord;
    public Button bTreeSen;
    public Button bTree;
    public Button bTreeVideo;
    public Button bTreeVideoOk;
    public GameObject pTreeVideo;
    public Button bTree1;
    public Button bTree2;
    public Button bTree3;
    public Button bTree4;
    public Button bTree5;
    public GameObject vTreeVideo;

    /***********************************************视频*************************/
    public Button bVideo;
    public Button bVideoOk;
    public GameObject pVideo;
    public GameObject pVideoPlayer;

    public RenderHeads.Media.AVProVideo.MediaPlayer _mediaPlayer;

    /***********************************************程序流程说明*************************/
    public Button bIntro;
    public GameObject pIntro;
    public Button bIntroOk;

    public Text tHomeLessonAll;
    public Text tHomeLessonComplete;
    public Text tBookExpire;
    public ProceduralImage iHomeLessonComplete;

    /***********************************************隐私政策*************************/
    public Button bPolicy;
    public Button bPolicyOk;
    public GameObject pPolicy;
    /*********************************  更多 *****************/
    public Button bPhone;
    public Button bAbout;
    public Button bAboutOk;
    public GameObject pAbout;//关于

    /***********************************************学习统计*************************/
    public Text tAllLesson;
    public Text tCompleteLesson;
    public ProceduralImage iCompleteLesson;
    public Text tAllQuestion;
    public Text tCompleteQuestion;
    public ProceduralImage iCompleteQuestion;
    /***********************************************账号管理*************************/
    public Button bDelUser;
    public Button bDelUserOk;
    public Button bDelUserPhone;

    public GameObject pDelUser;

    public Button bQuit;
    public Button bQuitYes;
    public Button bQuitNo;

    public Button bRetPwd;
    public GameObject pRetPwd;
    public Button bRetPwdOk;
    public Button bRetPwdCancel;
    public InputField iRetPwdOld;
    public InputField iRetPwdNew;
    public Button iPwdOldHide;
    public Button iPwdNewHide;
    public Text tRetPwdInfo;
    public Text tWatting;
    public Text tVer;
    //我的退出页面
    public GameObject pQuit;//退出页面

    /***************************登录提示等待页面***************************/
    public GameObject pWatting;

    public Button bTipOk;
    public GameObject pTip;

    public Text tLessonTip;

    /***********************************************课程管理*************************/
    public Text tPoint;
    /// <summary>
    /// Lessons of the current book in Global.LessonList order, filled by Start; a lesson's position
    /// here is the number in its list item's name, so this list and the created items must stay in
    /// step.
    /// </summary>
    List<Global.LessonInfo> tmpLessonList = new List<Global.LessonInfo>();
    //课程控件
    public ToggleGroup tgLesson;
    public GameObject vLesson;
    public GameObject vPoint;

    public Image iYellow, iGreen, iBlue, iPurple;
    public Image ilYellow, ilGreen, ilBlue;
    public Text ntYellow, ntGreen, ntBlue, ntPurple;
    private int tmpLessonId;
    /// <summary>
    /// Running y offset and total height of the list being built; AddPointItem and AddVideoItem
    /// both add to it, and OnLessonPointClick and OnTreeVideo reset it to 0 before laying out their
    /// rows.
    /// </summary>
    private float PointListHeight;
    /***********************************************页面管理*************************/
    public GameObject pHome;
    public GameObject pStudy;
    public GameObject pTree;
    public GameObject pSetting;
    public GameObject pMy;

    /***********************************************发音管理*************************/
    public AudioSource aEnd;

/// <summary>
/// Tween settings shared by both iTween calls in AnimaTo: an iTween ease name and the slide
/// duration in seconds.
/// </summary>
private string easeType = "easeOutQuint";
private float animaTime = 0.9f;

/// <summary>
/// Vertical anchored position every page keeps during a slide; only x moves between 1000, 0 and
/// -1000.
/// </summary>
private float PosFromTop = -60f;

    /// <summary>
    /// Runs before Start: registers click handlers, fills statistics and version texts from Global,
    /// and shows only the page whose index is in Global.CurMenuId, so reloading this scene reopens
    /// the last tab. Index 0 is home, 1 study, 2 tree, 3 setting and 4 my, the same mapping AnimaTo
    /// uses.
    /// </summary>
    private void Awake()
    {

        nbHome.onClick.AddListener(OnHome);
        nbStudy.onClick.AddListener(OnStudy);
        nbTree.onClick.AddListener(OnTree);
        nbSetting.onClick.AddListener(OnSetting);
        nbMy.onClick.AddListener(OnMy);
        nbChangeBook.onClick.AddListener(OnChangeBook);
        nbStudyStart.onClick.AddListener(OnStudyStart);

        //我的
        bUser.onClick.AddListener(OnUserClick);
        bSetting.onClick.AddListener(OnSettingClick);
        //退出功能
        bQuit.onClick.AddListener(OnQuitClick);
        bQuitYes.onClick.AddListener(OnQuitYesClick);
        bQuitNo.onClick.AddListener(OnQuitNoClick);

        /**************************调整公告/等待提示页******/
        bTipOk.onClick.AddListener(OnTipOkClick);

        bTree.onClick.AddListener(OnTreeClick);
        bTreeWord.onClick.AddListener(OnTreeWordClick);
        bTreeSen.onClick.AddListener(OnTreeSenClick);

        // Each tree button plays one fixed video id; OnVideoClick looks for it in the persistent
        // video folder and otherwise streams and caches it from Global.VoiceServer.
        bTree1.onClick.AddListener(() => { OnVideoClick("20201010000"); });
        bTree2.onClick.AddListener(() => { OnVideoClick("20201020000"); });
        bTree3.onClick.AddListener(() => { OnVideoClick("20201030000"); });
        bTree4.onClick.AddListener(() => { OnVideoClick("20201040000"); });
        bTree5.onClick.AddListener(() => { OnVideoClick("20201050000"); });

        bTreeVideo.onClick.AddListener(OnTreeVideo);
        bTreeVideoOk.onClick.AddListener(OnTreeVideoOk);

        // A lambda is needed because click listeners take no argument; it calls OnVideoClick with
        // its default id.
        bVideo.onClick.AddListener(() => { OnVideoClick(); });
        bVideoOk.onClick.AddListener(OnVideoOkClick);

        bIntro.onClick.AddListener(OnIntroClick);
        bIntroOk.onClick.AddListener(OnIntroOkClick);

        // Both the confirm and the back button close the detail panel through the same handler, so
        // the knowledge-point rows are destroyed either way.
        nbDetailOk.onClick.AddListener(OnDetailOk);//详情页面显示
        nbLessonBack.onClick.AddListener(OnDetailOk);//详情页面显示

        bAbout.onClick.AddListener(OnAboutClick);
        bAboutOk.onClick.AddListener(OnAboutOkClick);

        bPolicy.onClick.AddListener(OnPolicyClick);
        bPolicyOk.onClick.AddListener(OnPolicyOkClick);
        bPhone.onClick.AddListener(OnPhoneClick);

        // The delete-account panel's phone button dials the same service number as the settings
        // phone button.
        bDelUserPhone.onClick.AddListener(OnPhoneClick);
        bDelUser.onClick.AddListener(OnDelUserClick);
        bDelUserOk.onClick.AddListener(OnDelUserOkClick);

        bRetPwd.onClick.AddListener(OnRetPwdClick);
        bRetPwdOk.onClick.AddListener(OnRetPwdOkClick);
        bRetPwdCancel.onClick.AddListener(OnRetPwdCancelClick);
        iPwdOldHide.onClick.AddListener(OnPwdOldHideClick);
        iPwdNewHide.onClick.AddListener(OnPwdNewHideClick);

        //更新学习统计信息
        tAllLesson.text = Global.User.AllLesson.ToString();
        tCompleteLesson.text = Global.User.CompleteLesson.ToString();
        // fillAmount is a 0..1 ratio; the 1.0f factor forces float division, since int by int
        // would truncate, e.g. 3 of 8 lessons gives 0.375 instead of 0.
        iCompleteLesson.fillAmount = 1.0f * Global.User.CompleteLesson / Global.User.AllLesson;
        tAllQuestion.text = Global.User.AllQuestion.ToString();
        tCompleteQuestion.text = Global.User.CompleteQuestion.ToString();
        iCompleteQuestion.fillAmount = 1.0f * Global.User.CompleteQuestion / Global.User.AllQuestion;


        //加载用户名
        tMyUserName.text = Global.User.UserName;
        bIntro.GetComponentInChildren<Text>().text = "查看" + Global.SoftFullName + "记忆流程说明";
        bAbout.GetComponentInChildren<Text>().text = "关于" + Global.SoftFullName;
        tAboutSoftName.text = Global.SoftFullName;
        tVer.text = "Version " + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer;
        tAboutVersion.text = "Version " + Global.MajorVer + "." + Global.MinorVer + "." + Global.RevisionVer;

        // DisBottom resets all five tabs to enabled and unhighlighted and HideAllP deactivates all
        // pages, so the branch below leaves one tab disabled and highlighted and one page visible;
        // a CurMenuId outside 0..4 leaves every page hidden.
        DisBottom();
        HideAllP();
        //确定当前页面，并显示
        if (Global.CurMenuId == 0)
        {
            nbHome.interactable = false;
            nbHome.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
            pHome.SetActive(true);
        }
        else if (Global.CurMenuId == 1)
        {
            nbStudy.interactable = false;
            nbStudy.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
            pStudy.SetActive(true);
        }
        else if (Global.CurMenuId == 2)
        {
            nbTree.interactable = false;
            nbTree.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
            pTree.SetActive(true);

        }
        else if (Global.CurMenuId == 3)
        {

            nbSetting.interactable = false;
            nbSetting.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
            pSetting.SetActive(true);
        }
        else if (Global.CurMenuId == 4)
        {
            nbMy.interactable = false;
            nbMy.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
            pMy.SetActive(true);
        }
        //测试版
        if (Global.DebugMode == 1)
        {
            // Appended after both version strings are built, so the settings and about labels both
            // carry the suffix.
            tVer.text += " 测试版";
            tAboutVersion.text += " 测试版";
        }
    }

    /// <summary>
    /// Deactivates the five tab pages only; overlay panels such as detail, video or quit are not
    /// touched.
    /// </summary>
    private void HideAllP()
    {
        pHome.SetActive(false);
        pStudy.SetActive(false);
        pTree.SetActive(false);
        pSetting.SetActive(false);
        pMy.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

        // CurrentBookId 0 means no book is chosen; the tip panel opens and the name label gets a
        // placeholder instead of a Global.GetBookById lookup.
        if (Global.User.CurrentBookId == 0)
        {
            pTip.SetActive(true);
            ntBookName.text = "未选择课本";
        }
        else
        {
            ntBookName.text = Global.GetBookById(Global.User.CurrentBookId).BookName;
        }
        //处理学校名称
        if (Global.User.SchoolName.Trim() != "")
        {
            // Whitespace-only school names count as empty and show the placeholder text.
            ntSchool.text = Global.User.SchoolName.Trim();
        }
        else
        {
            ntSchool.text = "您现在无归属学校";
        }

        // A negative ContinuousLoginDays encodes a break in check-ins and its absolute value is
        // shown under a different title, e.g. -3 shows 3; zero or more shows the streak as is.
        if (Global.User.ContinuousLoginDays < 0)
        {
            int breakDays = -Global.User.ContinuousLoginDays;
            ntLoginTitle.text = "中断签到天数";
            ntLogin.text = breakDays.ToString();
        }
        else
        {
            ntLoginTitle.text = "连续签到天数";
            ntLogin.text = Global.User.ContinuousLoginDays.ToString();
        }
        ntScore.text = Global.User.LoginPoint.ToString();

        //处理 当前课本完成情况
        int AllLesson = 0;
        // A lesson counts as mastered once it has finished at least one study loop or has a box id
        // above Global.BLUEBOX; the ratio falls back to 0 when the book has no lessons, which
        // avoids dividing by zero.
        int CompleteLesson = 0;
        foreach (var t in Global.LessonList)
        {
            if (t.BookId == Global.User.CurrentBookId)
            {
                AllLesson++;
                if (t.StudyLoop > 0 || t.BoxId > Global.BLUEBOX)
                {

                    CompleteLesson++;
                }
            }
        }
        tHomeLessonAll.text = "总计" + AllLesson + "课";
        tHomeLessonComplete.text = "已掌握" + CompleteLesson + "课";
        iHomeLessonComplete.fillAmount = AllLesson == 0 ? 0 : 1f * CompleteLesson / AllLesson;

        // The default text stays for a non-VIP user with no permission record for the book; a VIP
        // user always gets the unlimited text, otherwise a record from GetBookPer replaces it with
        // the remaining days.
        tBookExpire.text = "当前课本是体验课本，无期限";
        if (Global.User.UserGroup == Global.USER_VIP)
        {
            tBookExpire.text = "您是超级用户，当前课本无期限";
        }
        else
        {
            if (Global.User.GetBookPer(Global.User.CurrentBookId) != null)
                tBookExpire.text = "当前课本还有" + Global.User.GetBookPer(Global.User.CurrentBookId).RemainDay + "天过期";
        }
        //把当前课本的课程放入 tmpLessonList 中
        tmpLessonList.Clear();
        // tmpLessonList is built before any items are created, because AddItem reads its text from
        // this list by index.
        foreach (var t in Global.LessonList)
        {
            if (t.BookId == Global.User.CurrentBookId)
            {
                tmpLessonList.Add(t);
            }
        }

        //显示课程测试列表

        GameObject[] niLessons = GameObject.FindGameObjectsWithTag("nLessonItem");
        Global.Log(niLessons.Length);
        // Items from an earlier build carry the nLessonItem tag and are destroyed first so rows
        // are not duplicated; Destroy takes effect at the end of the frame.
        foreach (var obj in niLessons)
        {
            Destroy(obj);
        }

        // Content height is count times 190, the same spacing AddItem uses for positions, so the
        // scroll view fits all rows, e.g. 12 lessons give 2280.
        vLesson.GetComponent<RectTransform>().sizeDelta = new Vector2(vLesson.GetComponent<RectTransform>().sizeDelta.x, tmpLessonList.Count * 190);
        for (int i = 0; i < tmpLessonList.Count; i++)
        {
            AddItem(i, "item" + i, tmpLessonList[i]);
        }

        // The first lesson is preselected here because AddItem turns its toggle on before adding
        // the listener, so OnLessonClick never runs for it; this block repeats that method's wait
        // check for index 0.
        if (tmpLessonList.Count > 0)
        {
            //预加载 课程ID
            Global.User.CurrentLessonId = tmpLessonList[0].LessonId;
            Global.Log("lesson: " + tmpLessonList[0].LessonId + "  bookId:" + tmpLessonList[0].BookId);
            // A positive days value means the lesson is still waiting: the tip shows the count and
            // the start button is hidden; purple-box lessons are worded as a review delay.
            int days = GetStudyDays(tmpLessonList[0].StudyTime, tmpLessonList[0].BoxId);
            if (days > 0)
            {
                tLessonTip.gameObject.SetActive(true);
                if (tmpLessonList[0].BoxId == Global.PURPLEBOX)
                {
                    tLessonTip.text = "该课已经掌握，" + days + "天之后可以复习";
                }
                else
                {
                    tLessonTip.text = "您还有" + days + "天才可以学习";
                }

                nbStudyStart.gameObject.SetActive(false);
            }
        }
        else
        {
            // With no lessons for the book nothing can be selected, so the current lesson id is
            // cleared.
            Global.User.CurrentLessonId = 0;
            Global.Log("lesson: 0  bookId: " + Global.User.CurrentBookId);
        }
    }

    /// <summary>
    /// Returns every bottom tab to clickable with the normal text color; callers then disable and
    /// highlight the chosen tab, so it must run before that step.
    /// </summary>
    private void DisBottom()
    {
        nbHome.interactable = true;
        nbHome.GetComponentInChildren<Text>().color = new Color(0.5686f, 0.6f, 0.6980f);
        nbStudy.interactable = true;
        nbStudy.GetComponentInChildren<Text>().color = new Color(0.5686f, 0.6f, 0.6980f);
        nbTree.interactable = true;
        nbTree.GetComponentInChildren<Text>().color = new Color(0.5686f, 0.6f, 0.6980f);
        nbSetting.interactable = true;
        nbSetting.GetComponentInChildren<Text>().color = new Color(0.5686f, 0.6f, 0.6980f);
        nbMy.interactable = true;
        nbMy.GetComponentInChildren<Text>().color = new Color(0.5686f, 0.6f, 0.6980f);
    }

    /// <summary>
    /// Each tab handler slides to its page first, then resets the bar and marks its own tab;
    /// disabling the active tab blocks a second click, and AnimaTo also ignores a move to the
    /// current page.
    /// </summary>
    private void OnHome()
    {

        AnimaTo(0);
        DisBottom();
        nbHome.interactable = false;
        nbHome.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
    }

    private void OnStudy()
    {

        AnimaTo(1);
        DisBottom();

        nbStudy.interactable = false;
        nbStudy.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
    }

    private void OnTree()
    {

        AnimaTo(2);
        DisBottom();
        nbTree.interactable = false;
        nbTree.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
    }

    private void OnSetting()
    {

        AnimaTo(3);
        DisBottom();

        nbSetting.interactable = false;
        nbSetting.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
    }

    private void OnMy()
    {

        AnimaTo(4);
        DisBottom();
        nbMy.interactable = false;
        nbMy.GetComponentInChildren<Text>().color = new Color(0.2549f, 0.7490f, 1.0f);
    }

    /// <summary>
    /// Leaves for book selection; when this scene loads again, Awake and Start rebuild the home
    /// page from the new Global.User.CurrentBookId.
    /// </summary>
    private void OnChangeBook()
    {
        Application.LoadLevel("Book");
    }

    /// <summary>
    /// Slides from the page in Global.CurMenuId to page ToId using the 0..4 mapping of Awake; both
    /// ids must be in that range because page objects are looked up only for those values.
    /// </summary>
    private void AnimaTo(int ToId)
    {
        if (ToId == Global.CurMenuId) return;

        // FromS and ToS are names of public methods on this component that iTween calls on each
        // update, so they must match HomeMove and the other move methods exactly.
        GameObject FromObj = null;
        string FromS = "";

        if (Global.CurMenuId == 0)
        {
            FromObj = pHome;
            FromS = "HomeMove";

        }
        else if (Global.CurMenuId == 1)
        {
            FromObj = pStudy;
            FromS = "StudyMove";
        }
        else if (Global.CurMenuId == 2)
        {
            FromObj = pTree;
            FromS = "TreeMove";

        }
        else if (Global.CurMenuId == 3)
        {
            FromObj = pSetting;
            FromS = "SettingMove";
        }
        else if (Global.CurMenuId == 4)
        {
            FromObj = pMy;
            FromS = "MyMove";
        }

        GameObject ToObj = null;
        string ToS = "";


        if (ToId == 0)
        {
            ToObj = pHome;
            ToS = "HomeMove";

        }
        else if (ToId == 1)
        {
            ToObj = pStudy;
            ToS = "StudyMove";
        }
        else if (ToId == 2)
        {
            ToObj = pTree;
            ToS = "TreeMove";


        }

        else if (ToId == 3)
        {
            ToObj = pSetting;
            ToS = "SettingMove";
        }
        else if (ToId == 4)
        {
            ToObj = pMy;
            ToS = "MyMove";
        }

        //准备移动的面板放到最右边
        ToObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(1000, 0);

        //如果当前和目标都不是主页，则隐藏主页
        if (Global.CurMenuId == 0 || ToId == 0) pHome.SetActive(true);
        else pHome.SetActive(false);

        //如果当前和目标都不是管理页，则隐藏管理页
        if (Global.CurMenuId == 1 || ToId == 1) pStudy.SetActive(true);
        else pStudy.SetActive(false);

        //如果当前和目标都不是统计页，则隐藏统计页
        if (Global.CurMenuId == 2 || ToId == 2) pTree.SetActive(true);
        else pTree.SetActive(false);

        //如果当前和目标都不是个人信息页，则隐藏个人信息页

        if (Global.CurMenuId == 3 || ToId == 3) pSetting.SetActive(true);
        else pSetting.SetActive(false);

        // Only the outgoing and incoming pages stay active during the slide and every other page
        // is hidden, so at most two pages render at once.
        if (Global.CurMenuId == 4 || ToId == 4) pMy.SetActive(true);
        else pMy.SetActive(false);

        //设置当前页为目标页
        Global.CurMenuId = ToId;
        // CurMenuId already holds the target when the tweens start, so a tab click during the
        // slide starts from the new page. Each ValueTo interpolates a Vector2 over animaTime
        // seconds and passes each step to the named method: the old page moves from x 0 to -1000
        // while the new one enters from 1000 to 0.
        iTween.ValueTo(FromObj, iTween.Hash("from", new Vector2(0, PosFromTop), "to", new Vector2(-1000, PosFromTop), "time", animaTime, "onupdatetarget", gameObject, "onupdate", FromS, "easetype", easeType));
        iTween.ValueTo(ToObj, iTween.Hash("from", new Vector2(1000, PosFromTop), "to", new Vector2(0, PosFromTop), "time", animaTime, "onupdatetarget", gameObject, "onupdate", ToS, "easetype", easeType));
    }

    /// <summary>
    /// iTween update callback; it must stay public with one Vector2 parameter and writes the
    /// interpolated value straight into the page's anchored position. StudyMove, TreeMove,
    /// SettingMove and MyMove do the same for their pages.
    /// </summary>
    public void HomeMove(Vector2 position)
    {
        pHome.GetComponent<RectTransform>().anchoredPosition = position;
    }

    public void StudyMove(Vector2 position)
    {
        pStudy.GetComponent<RectTransform>().anchoredPosition = position;
    }

    public void TreeMove(Vector2 position)
    {
        pTree.GetComponent<RectTransform>().anchoredPosition = position;
    }

    public void SettingMove(Vector2 position)
    {
        pSetting.GetComponent<RectTransform>().anchoredPosition = position;
    }

    public void MyMove(Vector2 position)
    {
        pMy.GetComponent<RectTransform>().anchoredPosition = position;
    }

    public void AnimaComplete()
    {

    }

    /// <summary>
    /// Returns how many whole days a lesson must still wait, counted from Global.BelvotoNow; zero
    /// or less means it may be studied. Yellow and green boxes wait 1 day, blue 2, purple 3, and
    /// the initial, all and white boxes or any other id none.
    /// </summary>
    public static int GetStudyDays(DateTime dt, int boxId)
    {
        // Only the date parts are subtracted, so time of day is ignored, e.g. studied yesterday at
        // 23:00 and checked today at 01:00 counts as 1 day.
        var ts = Global.BelvotoNow.Date - dt.Date;

        switch (boxId)
        {
            case Global.INITBOX:
            case Global.ALLBOX:
            case Global.WHITEBOX:
                return 0;
            case Global.YELLOWBOX:
                return 1 - (int)ts.TotalDays;
            case Global.GREENBOX:
                return 1 - (int)ts.TotalDays;
            case Global.BLUEBOX:
                // Example: a blue-box lesson studied one day ago gives 2 - 1 = 1 day left; studied
                // four days ago gives -2, which callers treat like 0.
                return 2 - (int)ts.TotalDays;
            case Global.PURPLEBOX:
                return 3 - (int)ts.TotalDays;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Creates one lesson toggle from the niLesson resource at row index. name must be "item" plus
    /// the index, since both click handlers recover the index with Substring(4). lesson and
    /// tmpLessonList[index] are expected to be the same entry, as both are read here.
    /// </summary>
    private void AddItem(int index, string name, Global.LessonInfo lesson)
    {

        Toggle newItem = Instantiate(Resources.Load<Toggle>("niLesson"));
        newItem.name = name;
        // The prefab's child Text components are used by order, 0 title, 1 pass and question
        // count, 2 stage label, so reordering the prefab's children changes what each line shows.
        newItem.GetComponentsInChildren<Text>()[0].text = "#" + tmpLessonList[index].LessonNumber + " " + tmpLessonList[index].LessonName;
        // StudyLoop counts finished passes, so the label shows the pass in progress, e.g.
        // StudyLoop 0 shows pass 1.
        int LoopInt = lesson.StudyLoop + 1;
        newItem.GetComponentsInChildren<Text>()[1].text = "第" + LoopInt + "遍   题目  " + lesson.QuestionList.Count;
        // Rows stack downward 190 units apart, matching the content height set in Start.
        newItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, index * -190f);
        newItem.GetComponent<RectTransform>().SetParent(vLesson.transform.GetComponent<RectTransform>(), false);
        // isOn is set before the listener and group are attached, so this initial selection
        // triggers no OnLessonClick.
        if (index == 0) newItem.isOn = true;
        else newItem.isOn = false;
        // Toggles report both on and off; the isOn check keeps only selection, so the previously
        // selected item turning off does nothing.
        newItem.onValueChanged.AddListener((bool a) =>
        {
            if (newItem.isOn) OnLessonClick(newItem.name);
        });

        newItem.group = tgLesson;
        newItem.GetComponentsInChildren<Text>()[2].text = "学习阶段";
        // Only the first ProceduralImage gets the stage color and loses its border; lessons in
        // other boxes keep the prefab look, and purple-box lessons also get the mastered label.
        ProceduralImage[] tmpImages = newItem.GetComponentsInChildren<ProceduralImage>();
        if (lesson.BoxId == Global.YELLOWBOX)
        {

            tmpImages[0].color = Global.YellowColor;
            tmpImages[0].BorderWidth = 0;
        }
        else if (lesson.BoxId == Global.GREENBOX)
        {
            tmpImages[0].color = Global.GreenColor;
            tmpImages[0].BorderWidth = 0;
        }
        else if (lesson.BoxId == Global.BLUEBOX)
        {

            tmpImages[0].color = Global.BlueColor;
            tmpImages[0].BorderWidth = 0;
        }
        else if (lesson.BoxId == Global.PURPLEBOX)
        {

            tmpImages[0].color = Global.PurpleColor;
            tmpImages[0].BorderWidth = 0;
            newItem.GetComponentsInChildren<Text>()[2].text = "已掌握";
        }

        // The inner button opens this row's detail panel; it captures the name, so the index is
        // resolved against tmpLessonList at click time.
        newItem.GetComponentInChildren<Button>().onClick.AddListener(() => { OnLessonPointClick(name); });
    }

    /// <summary>
    /// Fills and opens the lesson detail panel: collects distinct knowledge points of the lesson's
    /// questions, lights the reached stages, shows accuracy and lays out point rows.
    /// </summary>
    private void OnLessonPointClick(string name)
    {
        // Recovers the list index from the item name, e.g. "item7" gives 7.
        int id = int.Parse(name.Substring(4));

        // Every global question is compared with every lesson question by id, and each match's
        // points are appended unless one with the same SubId and ClassId pair is present, so the
        // count is of distinct pairs in first-seen order.
        var PointList = new List<Global.KnowledgeInfo>();
        //条件1所有题目

        foreach (var a in Global.QuestionList)
        {
            foreach (var q in tmpLessonList[id].QuestionList)
            {
                if (q.QuestionId == a.QuestionId)
                {

                    foreach (var d in a.PointList)
                    {
                        int ex = 0;
                        foreach (var e in PointList)
                        {
                            if (e.SubId == d.SubId && e.ClassId == d.ClassId) ex = 1;
                        }

                        if (ex == 0) PointList.Add(d);
                    }
                }
            }
        }

        // All stage indicators are set to gray first, then the branch below lights every stage up
        // to the lesson's box, e.g. a blue-box lesson lights yellow, green and blue; other boxes
        // stay gray, and purple has no line image, so only its icon and text change.
        iYellow.overrideSprite = Resources.Load<Sprite>("ui/gray");
        iGreen.overrideSprite = Resources.Load<Sprite>("ui/gray");
        iBlue.overrideSprite = Resources.Load<Sprite>("ui/gray");
        iPurple.overrideSprite = Resources.Load<Sprite>("ui/gray");
        ilYellow.color = Global.GrayColor;
        ilGreen.color = Global.GrayColor;
        ilBlue.color = Global.GrayColor;
        ntYellow.color = Global.GrayColor;
        ntGreen.color = Global.GrayColor;
        ntBlue.color = Global.GrayColor;
        ntPurple.color = Global.GrayColor;

        if (tmpLessonList[id].BoxId == Global.YELLOWBOX)
        {
            ilYellow.color = Global.YellowColor;
            ntYellow.color = Global.YellowColor;
            iYellow.overrideSprite = Resources.Load<Sprite>("ui/Yellow");
        }
        else if (tmpLessonList[id].BoxId == Global.GREENBOX)
        {
            ilYellow.color = Global.YellowColor;
            ntYellow.color = Global.YellowColor;
            iYellow.overrideSprite = Resources.Load<Sprite>("ui/Yellow");
            ilGreen.color = Global.GreenColor;
            ntGreen.color = Global.GreenColor;
            iGreen.overrideSprite = Resources.Load<Sprite>("ui/Green");
        }
        else if (tmpLessonList[id].BoxId == Global.BLUEBOX)
        {
            ilYellow.color = Global.YellowColor;
            ntYellow.color = Global.YellowColor;
            iYellow.overrideSprite = Resources.Load<Sprite>("ui/Yellow");
            ilGreen.color = Global.GreenColor;
            ntGreen.color = Global.GreenColor;
            iGreen.overrideSprite = Resources.Load<Sprite>("ui/Green");
            ilBlue.color = Global.BlueColor;
            ntBlue.color = Global.BlueColor;
            iBlue.overrideSprite = Resources.Load<Sprite>("ui/Blue");
        }
        else if (tmpLessonList[id].BoxId == Global.PURPLEBOX)
        {
            ilYellow.color = Global.YellowColor;
            ntYellow.color = Global.YellowColor;
            iYellow.overrideSprite = Resources.Load<Sprite>("ui/Yellow");
            ilGreen.color = Global.GreenColor;
            ntGreen.color = Global.GreenColor;
            iGreen.overrideSprite = Resources.Load<Sprite>("ui/Green");
            ilBlue.color = Global.BlueColor;
            ntBlue.color = Global.BlueColor;
            iBlue.overrideSprite = Resources.Load<Sprite>("ui/Blue");
            iPurple.overrideSprite = Resources.Load<Sprite>("ui/Purple");
            ntPurple.color = Global.PurpleColor;
        }


        int Right = 0;

        tLessonDetailTitle.text = Global.GetBookById(Global.User.CurrentBookId).BookName + " - Unit " + tmpLessonList[id].LessonNumber + " " + tmpLessonList[id].LessonName;
        tLessonDetailQuestion.text = "题目 " + tmpLessonList[id].QuestionList.Count;
        tLessonDetailPoint.text = "知识点 " + PointList.Count;
        // Accuracy is Right over all attempts including overtimes, rounded to a whole percent,
        // e.g. 7 right, 2 wrong, 1 overtime gives 70; with no attempts the division is skipped and
        // a not-started tip is shown.
        if ((tmpLessonList[id].Right + tmpLessonList[id].Wrong + tmpLessonList[id].Overtime) != 0)
        {
            Right = Mathf.RoundToInt(1f * tmpLessonList[id].Right / (tmpLessonList[id].Right + tmpLessonList[id].Wrong + tmpLessonList[id].Overtime) * 100);
            tLessonDetailTip.text = "您的本课正确率为 :" + Right + "%";
        }
        else
        {
            tLessonDetailTip.text = "您还没有开始学习本课";
        }
        //显示课程知识点
        PointListHeight = 0;
        // Rows from an earlier opening are removed by OnDetailOk, not here, so the panel relies on
        // being closed through that handler before it opens again.
        for (int i = 0; i < PointList.Count; i++)
        {
            AddPointItem(i, "item" + i, PointList[i]);

        }
        // PointListHeight now holds the summed row heights, which becomes the scroll content
        // height.
        vPoint.GetComponent<RectTransform>().sizeDelta = new Vector2(vPoint.GetComponent<RectTransform>().sizeDelta.x, PointListHeight);
        npLessonDetail.SetActive(true);
    }

    /// <summary>
    /// Creates one knowledge-point row and stacks it below earlier rows using PointListHeight.
    /// </summary>
    private void AddPointItem(int index, string name, Global.KnowledgeInfo point)
    {
        GameObject newItem = Instantiate(Resources.Load<GameObject>("niLessonPoint"));
        newItem.name = name;
        // The point name comes back split into levels, joined with Global.GetSep per level; from
        // four levels on the last level is wrapped in a Unity rich-text color tag, and a count
        // outside 1 to 6 leaves the prefab text unchanged.
        var pointList = point.GetPointName(0);
        //知识点分级显示
        if (pointList.Count == 1)
        {
            newItem.GetComponentsInChildren<Text>()[0].text = pointList[0];
        }
        if (pointList.Count == 2)
        {
            newItem.GetComponentsInChildren<Text>()[0].text = pointList[0] + Global.GetSep(1, 0) + pointList[1];
        }
        if (pointList.Count == 3)
        {
            newItem.GetComponentsInChildren<Text>()[0].text = pointList[0] + Global.GetSep(1, 0) + pointList[1] + Global.GetSep(2, 0) + pointList[2];
        }
        if (pointList.Count == 4)
        {
            newItem.GetComponentsInChildren<Text>()[0].text = pointList[0] + Global.GetSep(1, 0) + pointList[1] + Global.GetSep(2, 0) + pointList[2] + Global.GetSep(3, 0) + "<color=\"#9098B1\">" + pointList[3] + "</color> ";
        }
        if (pointList.Count == 5)
        {
            newItem.GetComponentsInChildren<Text>()[0].text = pointList[0] + Global.GetSep(1, 0) + pointList[1] + Global.GetSep(2, 0) + pointList[2] + Global.GetSep(3, 0) + pointList[3] + Global.GetSep(4, 0) + "<color=\"#9098B1\">" + pointList[4] + "</color> ";
        }
        if (pointList.Count == 6)
        {
            newItem.GetComponentsInChildren<Text>()[0].text = pointList[0] + Global.GetSep(1, 0) + pointList[1] + Global.GetSep(2, 0) + pointList[2] + Global.GetSep(3, 0) + pointList[3] + Global.GetSep(4, 0) + pointList[4] + Global.GetSep(5, 0) + "<color=\"#9098B1\">" + pointList[5] + "</color> ";
        }
        // Global.ReplaceSpace is applied to the finished string, after the color tags are added.
        newItem.GetComponentsInChildren<Text>()[0].text = Global.ReplaceSpace(newItem.GetComponentsInChildren<Text>()[0].text);
        // SetParent with worldPositionStays false keeps the local layout values, and the scale is
        // reset to 1 so the parent does not resize the row.
        newItem.GetComponent<RectTransform>().SetParent(vPoint.transform.GetComponent<RectTransform>(), false);
        newItem.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // The row's top goes at the running height, which then grows by the text's preferred
        // height plus 40, e.g. rows 60 and 90 high put the third row at -230.
        newItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -PointListHeight);
        PointListHeight += newItem.GetComponentsInChildren<Text>()[0].preferredHeight + 40;

    }

    /// <summary>
    /// Closes the detail panel; rows tagged niLessonPoint are destroyed so the next
    /// OnLessonPointClick starts from an empty list.
    /// </summary>
    private void OnDetailOk() {
        //关掉课程详细显示
        GameObject[] niLessonPoints = GameObject.FindGameObjectsWithTag("niLessonPoint");
        Global.Log(niLessonPoints.Length);
        foreach (var obj in niLessonPoints)
        {
            Destroy(obj);
        }

        npLessonDetail.SetActive(false);
    }
    /// <summary>
    /// Handles selecting a lesson toggle: stores its id as the current lesson and shows either the
    /// start button or the wait tip, based on GetStudyDays.
    /// </summary>
    private void OnLessonClick(string name)
    {
        Global.Log("OnLessonClick: " + name);
        int id = int.Parse(name.Substring(4));
        Global.User.CurrentLessonId = tmpLessonList[id].LessonId;
        Global.Log("book: " + tmpLessonList[id].BookId + "  lesson:" + tmpLessonList[id].LessonId);
        int days = GetStudyDays(tmpLessonList[id].StudyTime, tmpLessonList[id].BoxId);
        // Zero or negative days means the lesson is open; the tip is hidden and the start button
        // shown. Otherwise the tip gives the count and the button is hidden, so a lesson can be
        // started only once its wait is over.
        if (days <= 0)
        {
            tLessonTip.gameObject.SetActive(false);

            nbStudyStart.gameObject.SetActive(true);
        }
        else
        {
            tLessonTip.gameObject.SetActive(true);
            if (tmpLessonList[id].BoxId == Global.PURPLEBOX)
            {
                tLessonTip.text = "该课已经掌握，" + days + "天之后可以复习";
            }
            else
            {
                tLessonTip.text = "您还有" + days + "天才可以学习";
            }

            nbStudyStart.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the Study scene with the lesson chosen by Start or OnLessonClick left in
    /// Global.User.CurrentLessonId.
    /// </summary>
    private void OnStudyStart()
    {
        Global.Log(Global.User.CurrentBookId.ToString() + " - " + Global.User.CurrentLessonId.ToString());
        Application.LoadLevel("Study");
    }

    private void OnUserClick()
    {
        Global.Log("click User");
        Application.LoadLevel("User");
    }

    private void OnSettingClick()
    {
        Global.Log("click Setting");
        Application.LoadLevel("Setting");
    }

    /// <summary>
    /// Opens only the confirm panel; quitting happens in OnQuitYesClick.
    /// </summary>
    private void OnQuitClick()
    {
        Global.Log("click Quit");
        pQuit.SetActive(true);
    }

    /// <summary>
    /// The confirm panel is hidden and the waiting panel shown before the coroutine starts; the
    /// waiting panel is never hidden again because the coroutine ends by quitting.
    /// </summary>
    private void OnQuitYesClick()
    {
        pQuit.SetActive(false);
        ShowWatting("正在保存数据.....");
        StartCoroutine(WaitAndQuit());

    }

    private void OnQuitNoClick()
    {
        pQuit.SetActive(false);
    }

    private void OnTipOkClick()
    {
        pTip.SetActive(false);
    }

    /// <summary>
    /// The knowledge tree has its own scene, loaded by name.
    /// </summary>
    private void OnTreeClick()
    {
        Global.Log("click Tree");
        Application.LoadLevel("KnowTree");
    }

    /// <summary>
    /// Local HTML page opened by both grammar-tree buttons through InAppBrowser.
    /// </summary>
    string pathToFile = "grammar.html";

    /// <summary>
    /// Opens the local page in the in-app browser with a fixed title and back-button text instead
    /// of showing the URL as title; OnTreeSenClick opens the same page with the same options.
    /// </summary>
    private void OnTreeWordClick()
    {

        InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
        options.displayURLAsPageTitle = false;
        options.backButtonText = "返回";
        options.pageTitle = "记忆工场语法树";
        InAppBrowser.OpenLocalFile(pathToFile, options);

    }

    private void OnTreeSenClick()
    {
        InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
        options.displayURLAsPageTitle = false;
        options.backButtonText = "返回";
        options.pageTitle = "记忆工场语法树";
        InAppBrowser.OpenLocalFile(pathToFile, options);
    }

    /// <summary>
    /// Opens the video panel and rebuilds its list: old rows tagged niVideoPoint are destroyed,
    /// then one row is made per distinct point id, the first 11 characters of each Global.VideoList
    /// name, in first-seen order.
    /// </summary>
    private void OnTreeVideo()
    {
        pTreeVideo.SetActive(true);
        GameObject[] niVideoPoints = GameObject.FindGameObjectsWithTag("niVideoPoint");
        Global.Log("#####niVideoPoint  " + niVideoPoints.Length);
        foreach (var obj in niVideoPoints)
        {
            Destroy(obj);
        }

        PointListHeight = 0;
        //知识点列表
        //去掉重复的知识点
        var namelist = new List<string>();
        foreach (var k in Global.VideoList)
        {
            // Each VideoList entry needs at least 11 characters, since Substring(0, 11) throws on
            // shorter strings; names sharing a prefix become one row with several buttons.
            if (!namelist.Contains(k.Substring(0, 11)))
            {
                namelist.Add(k.Substring(0, 11));
            }
        }
        for (int i = 0; i < namelist.Count; i++)
        {
            AddVideoItem(i, namelist[i]);
        }
        // The summed row heights from AddVideoItem become the video scroll content height.
        vTreeVideo.GetComponent<RectTransform>().sizeDelta = new Vector2(vTreeVideo.GetComponent<RectTransform>().sizeDelta.x, PointListHeight);

    }

    /// <summary>
    /// Returns every full name in Global.VideoList whose 11-character prefix equals pointId, in
    /// list order; AddVideoItem wires at most the first three.
    /// </summary>
    private List<string> GetVideoName(string pointId)
    {
        var re = new List<string>();
        foreach (var k in Global.VideoList)
        {
            if (k.Substring(0, 11) == pointId)
            {
                re.Add(k);
            }
        }
        return re;
    }

    /// <summary>
    /// Builds one video row: the title comes from Global.GetPointContent unless the id equals
    /// OnVideoClick's default id, and up to three buttons each play one video.
    /// </summary>
    private void AddVideoItem(int index, string pointId)
    {
        GameObject newItem = Instantiate(Resources.Load<GameObject>("niVideoPoint"));
        newItem.name = "point" + index;
        var videoNameList = new List<string>();

        if (pointId == "00000000000")
        {
            //00000000000.mp4
            videoNameList.Add("00000000000");
            newItem.GetComponentsInChildren<Text>()[0].text = "为什么要学语法";
        }
        else
        {
            // The point id is split into two numbers, its first 5 characters and the next 6, which
            // Global.GetPointContent uses to find the title; non-numeric characters make int.Parse
            // throw.
            newItem.GetComponentsInChildren<Text>()[0].text = Global.GetPointContent(int.Parse(pointId.Substring(0, 5)), int.Parse(pointId.Substring(5, 6)));
            videoNameList = GetVideoName(pointId);
        }
        newItem.GetComponentsInChildren<Text>()[0].text = Global.ReplaceSpace(newItem.GetComponentsInChildren<Text>()[0].text);

        // Buttons are wired by position, so names beyond the third get no button; labels are
        // numbered only when there are two or three videos.
        if (videoNameList.Count > 0)
        {
            newItem.GetComponentsInChildren<Button>()[0].gameObject.SetActive(true);
            newItem.GetComponentsInChildren<Button>()[0].onClick.AddListener(() => { OnVideoClick(videoNameList[0]); });
        }

        if (videoNameList.Count > 1)
        {
            newItem.GetComponentsInChildren<Button>()[1].gameObject.SetActive(true);
            newItem.GetComponentsInChildren<Button>()[1].onClick.AddListener(() => { OnVideoClick(videoNameList[1]); });
        }
        if (videoNameList.Count > 2)
        {
            newItem.GetComponentsInChildren<Button>()[2].gameObject.SetActive(true);
            newItem.GetComponentsInChildren<Button>()[2].onClick.AddListener(() => { OnVideoClick(videoNameList[2]); });
        }
        if (videoNameList.Count == 3)
        {
            newItem.GetComponentsInChildren<Text>()[1].text = "视频讲解1";
            newItem.GetComponentsInChildren<Text>()[2].text = "视频讲解2";
            newItem.GetComponentsInChildren<Text>()[3].text = "视频讲解3";
        }
        else if (videoNameList.Count == 2)
        {
            newItem.GetComponentsInChildren<Text>()[1].text = "视频讲解1";
            newItem.GetComponentsInChildren<Text>()[2].text = "视频讲解2";
        }
        else
        {
            newItem.GetComponentsInChildren<Text>()[1].text = "视频讲解";
        }
        // Unused button slots are hidden, so a row with no videos shows only its title.
        if (videoNameList.Count < 3)
        {
            newItem.GetComponentsInChildren<Button>()[2].gameObject.SetActive(false);
        }
        if (videoNameList.Count < 2)
        {
            newItem.GetComponentsInChildren<Button>()[1].gameObject.SetActive(false);
        }
        if (videoNameList.Count < 1)
        {
            newItem.GetComponentsInChildren<Button>()[0].gameObject.SetActive(false);
        }
        newItem.GetComponent<RectTransform>().SetParent(vTreeVideo.transform.GetComponent<RectTransform>(), false);
        newItem.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
        newItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -PointListHeight);
        // Rows with buttons take the title height plus 123 units; rows without take plus 26 and
        // move the title to y -20 inside the row.
        if (videoNameList.Count > 0)
        {
            PointListHeight += newItem.GetComponentsInChildren<Text>()[0].preferredHeight + 123;
        }
        else
        {
            PointListHeight += newItem.GetComponentsInChildren<Text>()[0].preferredHeight + 26;
            newItem.GetComponentsInChildren<Text>()[0].rectTransform.localPosition = new Vector2(newItem.GetComponentsInChildren<Text>()[0].rectTransform.localPosition.x, -20);
        }
    }

    private void OnTreeVideoOk()
    {
        pTreeVideo.SetActive(false);
    }

    /// <summary>
    /// Tells the player how to resolve mediaFile; OnVideoClick switches it between the persistent
    /// data folder and an absolute URL.
    /// </summary>
    private RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation _location = RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.RelativeToPersistentDataFolder;

    /// <summary>
    /// Path or URL last opened by OnVideoClick, read together with _location.
    /// </summary>
    string mediaFile = "";

    /// <summary>
    /// Plays a video by id in the video panel; a copy in the persistent video folder is preferred,
    /// otherwise the video streams from Global.VoiceServer while DownVideo saves a copy, so the
    /// next play of that id reads from disk.
    /// </summary>
    private void OnVideoClick(string videoId = "00000000000")
    {

        // Both branches give the same relative path for the default id; it is relative to the
        // persistent data folder, matching the existence check below.
        if (videoId == "00000000000")
        {
            mediaFile = "video/00000000000.mp4";
        }
        else
        {
            mediaFile = "video/" + videoId + ".mp4";
        }
        pVideo.SetActive(true);
        //先判断目录是否存在
        if (!Directory.Exists(Application.persistentDataPath + "/video"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/video");
        }
        // The folder created above lets DownVideo write there; this check uses the same file name
        // DownVideo writes, so a finished download is found on the next play.
        if (File.Exists(Application.persistentDataPath + "/video/" + videoId + ".mp4"))
        {
            _location = RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.RelativeToPersistentDataFolder;

            PlayingPlayer.OpenVideoFromFile(_location, mediaFile, true);
        }
        else
        {
            _location = RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL;
            mediaFile = Global.VoiceServer + videoId + ".mp4";
            PlayingPlayer.OpenVideoFromFile(_location, mediaFile, true);
            // The player opens the URL while the coroutine fetches the same file in full, so
            // streaming and downloading run at once.
            StartCoroutine(DownVideo(videoId));
        }

    }

    /// <summary>
    /// Loads the whole video into memory, then writes it to the persistent video folder only when
    /// the request finished without error, so a failed download leaves no file.
    /// </summary>
    IEnumerator DownVideo(string videoId)
    {
        WWW www = new WWW(Global.VoiceServer + videoId + ".mp4");
        yield return www;
        // VideoFile is set and used by CreatFile in the same coroutine step with no yield in
        // between, so overlapping downloads each write their own path.
        VideoFile = new FileInfo(Application.persistentDataPath + "/video/" + videoId + ".mp4");
        if (www.isDone && string.IsNullOrEmpty(www.error)) CreatFile(www.bytes);
    }

    /// <summary>
    /// Writes the bytes to the static VideoFile, creating the file or overwriting an existing one;
    /// it depends on VideoFile being set just before the call.
    /// </summary>
    public static void CreatFile(byte[] bytes)
    {
        FileStream fs = VideoFile.Create();
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();
        fs.Dispose();
    }

    /// <summary>
    /// Playback is stopped before the panel is hidden so audio does not continue behind it.
    /// </summary>
    private void OnVideoOkClick()
    {
        PlayingPlayer.Control.Stop();
        pVideo.SetActive(false);
    }

    private void OnIntroClick()
    {
        pIntro.SetActive(true);
    }

    private void OnIntroOkClick()
    {
        pIntro.SetActive(false);
    }

    private void OnAboutClick()
    {
        pAbout.SetActive(true);
    }

    private void OnAboutOkClick()
    {
        pAbout.SetActive(false);
    }

    /// <summary>
    /// Opens the phone dialer with a tel URL built from Global.ServerPhoneNumber.
    /// </summary>
    private void OnPhoneClick()
    {
        Application.OpenURL("tel://" + Global.ServerPhoneNumber);
    }

    private void OnPolicyClick()
    {
        pPolicy.SetActive(true);
    }

    /// <summary>
    /// Accepting the policy clears the first-use flag both in Global and in PlayerPrefs under
    /// "first_use", so it holds across launches; later accepts only close the panel.
    /// </summary>
    private void OnPolicyOkClick()
    {

        if (Global.FirstUse == 1)
        {
            Global.FirstUse = 0;
            PlayerPrefs.SetInt("first_use", 0);
        }
        pPolicy.SetActive(false);
    }

    private void OnDelUserClick()
    {
        pDelUser.SetActive(true);
    }

    private void OnDelUserOkClick()
    {
        pDelUser.SetActive(false);
    }

    /// <summary>
    /// Resets the dialog on each opening: buttons shown, message hidden, both fields emptied; the
    /// masked or shown state of the fields is kept.
    /// </summary>
    private void OnRetPwdClick()
    {
        bRetPwdCancel.gameObject.SetActive(true);
        bRetPwdOk.gameObject.SetActive(true);
        tRetPwdInfo.gameObject.SetActive(false);
        iRetPwdNew.text = "";
        iRetPwdOld.text = "";
        pRetPwd.SetActive(true);
    }

    private void OnRetPwdCancelClick()
    {
        pRetPwd.SetActive(false);
    }

    /// <summary>
    /// Checks the new password locally before any request; on failure it shows the rule text and
    /// stays in the dialog.
    /// </summary>
    private void OnRetPwdOkClick()
    {
        // At least 8 characters, only ASCII letters and digits, with at least one uppercase, one
        // lowercase and one digit; e.g. "Abcdefg1" passes, "abcdefg1" and "Abc1234!" fail.
        var Reg = new System.Text.RegularExpressions.Regex("^(?=.*[A-Z])(?=.*[a-z])(?=.*\\d)[A-Za-z\\d]{8,}$");
        if (!Reg.IsMatch(iRetPwdNew.text))
        {
            tRetPwdInfo.text = "密码最小8位，需同时包含大小写字母和数字，不能包含其他字符";
            tRetPwdInfo.gameObject.SetActive(true);
            return;
        }
        StartCoroutine(ResetPassword());
    }

    /// <summary>
    /// Toggles the new-password field between masked and plain text and swaps the eye icon;
    /// ForceLabelUpdate redraws the existing text under the new content type. OnPwdOldHideClick
    /// does the same for the old password.
    /// </summary>
    private void OnPwdNewHideClick()
    {
        if (PwdNewHide == 1)
        {
            iPwdNewHide.GetComponentInChildren<Image>().overrideSprite = Resources.Load<Sprite>("ui/eye");
            iRetPwdNew.contentType = InputField.ContentType.Standard;
            iRetPwdNew.ForceLabelUpdate();
            PwdNewHide = 0;

        }
        else
        {
            iPwdNewHide.GetComponentInChildren<Image>().overrideSprite = Resources.Load<Sprite>("ui/eye-off");
            iRetPwdNew.contentType = InputField.ContentType.Password;
            iRetPwdNew.ForceLabelUpdate();
            PwdNewHide = 1;
        }
    }

    private void OnPwdOldHideClick()
    {
        if (PwdOldHide == 1)
        {
            iPwdOldHide.GetComponentInChildren<Image>().overrideSprite = Resources.Load<Sprite>("ui/eye");
            iRetPwdOld.contentType = InputField.ContentType.Standard;
            iRetPwdOld.ForceLabelUpdate();
            PwdOldHide = 0;
        }
        else
        {
            iPwdOldHide.GetComponentInChildren<Image>().overrideSprite = Resources.Load<Sprite>("ui/eye-off");
            iRetPwdOld.contentType = InputField.ContentType.Password;
            iRetPwdOld.ForceLabelUpdate();
            PwdOldHide = 1;
        }
    }

    /// <summary>
    /// Sends the reset request for Global.User.UserId with old and new passwords and handles the
    /// reply; the buttons are hidden while waiting so it cannot be sent twice, and each failure
    /// path shows them again with a message.
    /// </summary>
    IEnumerator ResetPassword()
    {
        bRetPwdCancel.gameObject.SetActive(false);
        bRetPwdOk.gameObject.SetActive(false);
        tRetPwdInfo.text = "正在连接......";
        tRetPwdInfo.gameObject.SetActive(true);
        string url = Global.WebServer + "userreg.php";

        JSONStr strRlt = new JSONStr();
        strRlt.Add("act", "reset");
        strRlt.Add("id", Global.User.UserId.ToString());
        strRlt.Add("pwd_old", iRetPwdOld.text);
        strRlt.Add("pwd_new", iRetPwdNew.text);
        Global.Log("ConnectCheck:" + url);
        // Global.POST returns the WWW request, which the coroutine yields on until it completes.
        WWW www = Global.POST(url, strRlt);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
            bRetPwdCancel.gameObject.SetActive(true);
            bRetPwdOk.gameObject.SetActive(true);
            tRetPwdInfo.text = "网络错误，请重试";
            yield break;
        }
        Global.Log("ConnectCheck return - " + www.text);
        // An empty body counts as a network error; otherwise the reply is parsed as JSON, where a
        // non-zero "error" means refusal and the "info" text is shown as is.
        if (www.text.Trim() == "" || www.text == null)
        {
            bRetPwdCancel.gameObject.SetActive(true);
            bRetPwdOk.gameObject.SetActive(true);
            tRetPwdInfo.text = "网络错误，请重试";
            yield break;
        }


        var Data = SimpleJSON.JSON.Parse(www.text.Trim());

        if (Data["error"].AsInt != 0)
        {
            bRetPwdCancel.gameObject.SetActive(true);
            bRetPwdOk.gameObject.SetActive(true);
            tRetPwdInfo.text = Data["info"];
            yield break;
        }

        //改密码成功，则保存密码
        Global.User.PassWord = Global.Md5(Global.Md5(iRetPwdNew.text) + Global.User.DiscuzSalt);
        // On success the stored password becomes Md5 of Md5(new password) plus the user's
        // DiscuzSalt, and the typed new password is saved under "user_pwd" in PlayerPrefs before
        // the dialog closes.
        PlayerPrefs.SetString("user_pwd", iRetPwdNew.text);
        pRetPwd.SetActive(false);
    }

    /// <summary>
    /// Saves the configuration, then logs out, then quits; a failure in either request is only
    /// logged and never stops the quit.
    /// </summary>
    IEnumerator WaitAndQuit()
    {
        //保存配置文件
        WWW www = Global.SaveConfig();
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }

        // The save reply is parsed only when non-empty, and a non-zero "error" is logged with the
        // body.
        if (!(www.text.Trim() == "" || www.text == null))
        {
            var Data = SimpleJSON.JSON.Parse(www.text.Trim());
            if (Data["error"].AsInt != 0)
            {
                Global.Log("SaveConfig error - " + www.text.Trim());
            }
        }

        //注销登录
        string url = Global.Server + "userinfo.php";

        // Logout posts act "logout" with the user id and Global.User.PassWord to userinfo.php on
        // Global.Server.
        JSONStr strRlt = new JSONStr();
        strRlt.Add("act", "logout");
        strRlt.Add("id", Global.User.UserId.ToString());
        strRlt.Add("pwd", Global.User.PassWord);
        Global.Log("WaitAndQuit Logout:" + url);
        www = Global.POST(url, strRlt);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }
        if (www.text.Trim() == "" || www.text == null)
        {
            Global.Log("Logout error return null ");
        }
        else
        {
            var Data = SimpleJSON.JSON.Parse(www.text.Trim());
            if (Data["error"].AsInt != 0)
            {
                Global.Log("Logout error - " + www.text.Trim());
            }
        }
        Global.Log("======================Application.Quit===================");


        // Reached whatever the two requests returned.
        Application.Quit();


    }

    /// <summary>
    /// Shows the waiting panel with the given text; no method in this class hides it.
    /// </summary>
    void ShowWatting(string text)
    {
        tWatting.text = text;
        pWatting.SetActive(true);
    }

///下载视频
private static FileInfo VideoFile = null;




}
