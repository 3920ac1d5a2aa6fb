/*
 * Lets the user choose a study book and returns to the "main" scene, saving the choice to the
 * server first if it changed. Start fills the lexicon dropdown and LexiconList side by side, so
 * dropdown index i maps to LexiconList[i]. Both the dropdown and the lexicon buttons call
 * FillListBoxBook, which rebuilds tmpBookList and the toggle list and makes the first book the
 * pending choice in tmpBookId. List items are named "item"+index, and the click handlers parse
 * that index back into tmpBookList, so the list must not change between building and clicking. The
 * info panel lists either the book's intro lines or the knowledge points of its questions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;
using System;
using SimpleJSON;

public class Book : MonoBehaviour {

	public Button nbOk;
	public Button nbCancel;
	public Button bFree;
	public Button bPrimary;
	public Button bJunior;
	public Button bSenior;
	public Button bCet4;
	public Button bCet6;
	public Button bToefl;
	public Button bPost;
	public Button bIelts;
	public GameObject nvBook;
	public ScrollRect nlBook;

	public GameObject nvPoint;
	public GameObject pInfo;
	public GameObject pWait;
	public Button bInfoOk;
	public Dropdown dLexicon;
	/// <summary>
	/// Books currently shown, in item order: the item named "itemN" refers to tmpBookList[N].
	/// </summary>
	List<Global.BookInfo> tmpBookList = new List<Global.BookInfo> ();
	/// <summary>
	/// Lexicon ids in the same order as the dropdown options; index 0 is always LEXICON_FREE.
	/// </summary>
	List<int> LexiconList = new List<int>();

	public Text tInfoTitle;

	/// <summary>
	/// Book picked in the list but not yet confirmed; OnOkClick compares it with
	/// Global.User.CurrentBookId.
	/// </summary>
	int tmpBookId;
	/// <summary>
	/// Lexicon whose books are listed; FillListBoxBook filters by this field rather than by its
	/// argument, so callers set it first.
	/// </summary>
	int tmpLexiconId;
	public ToggleGroup tgBook;
	/// <summary>
	/// Running height of the info list: each new row is placed at its negative, then the row's
	/// height is added.
	/// </summary>
	float PointListHeight;
	/// <summary>
	/// Point names already shown in the info list, so the same name is not added twice.
	/// </summary>
	List<string> tmpContentList = new List<string>();

	// Use this for initialization
	void Start () {

		// The lexicon is taken as the ten-thousands part of the current book id, for example 30012
		// / 10000 = 3.
		tmpLexiconId = Global.User.CurrentBookId / 10000;
		pInfo.SetActive (false);
		List<Dropdown.OptionData> lstDrop = new List<Dropdown.OptionData>();
		lstDrop.Add(new Dropdown.OptionData("免费"));
		LexiconList.Add (Global.LEXICON_FREE);
		if (Global.User.EnablePrimary == 1) {
			lstDrop.Add(new Dropdown.OptionData("小学"));
			LexiconList.Add (Global.LEXICON_PRIMARY);
		} 
		if (Global.User.EnableJunior == 1) {
			lstDrop.Add(new Dropdown.OptionData("初中"));
			LexiconList.Add (Global.LEXICON_JUNIOR);
		} 
		if (Global.User.EnableSenior == 1) {
			lstDrop.Add(new Dropdown.OptionData("高中"));
			LexiconList.Add (Global.LEXICON_SENIOR);
		} 
		if (Global.User.EnableCet4 == 1) {
			lstDrop.Add(new Dropdown.OptionData("大学四级"));
			LexiconList.Add (Global.LEXICON_CET4);
		}
		if (Global.User.EnableCet6 == 1 ) {
			lstDrop.Add(new Dropdown.OptionData("大学六级"));
			LexiconList.Add (Global.LEXICON_CET6);
		}
		if (Global.User.EnablePost == 1) {
			lstDrop.Add(new Dropdown.OptionData("考研"));
			LexiconList.Add (Global.LEXICON_POST);
		}
		if (Global.User.EnableIelts == 1) {
			lstDrop.Add(new Dropdown.OptionData("雅思"));
			LexiconList.Add (Global.LEXICON_IELTS);
		}
		if (Global.User.EnableToefl == 1) {
			lstDrop.Add(new Dropdown.OptionData("托福"));
			LexiconList.Add (Global.LEXICON_TOEFL);
		}
		dLexicon.ClearOptions ();
		dLexicon.AddOptions (lstDrop);
		dLexicon.onValueChanged.AddListener (OnLexiconChange);

		// A user with no lexicon yet starts on the free one.
		if (tmpLexiconId == Global.LEXICON_NONE)
			tmpLexiconId = Global.LEXICON_FREE;
		
		// Setting the value raises OnLexiconChange through the listener above only when it differs
		// from the current value; the free lexicon sits at index 0, which may already be the
		// value, so it is filled by the direct call below.
		dLexicon.value = LexiconList.IndexOf (tmpLexiconId);
		if (tmpLexiconId == Global.LEXICON_FREE)
			OnLexiconChange (0);
		
		nbOk.onClick.AddListener (OnOkClick);
		nbCancel.onClick.AddListener (OnCancelClick);

		bJunior.onClick.AddListener (OnJuniorClick);
		bSenior.onClick.AddListener (OnSeniorClick);
		bPrimary.onClick.AddListener (OnPrimaryClick);
		bCet4.onClick.AddListener (OnCet4Click);
		bCet6.onClick.AddListener (OnCet6Click);
		bToefl.onClick.AddListener (OnToeflClick);
		bPost.onClick.AddListener (OnPostClick);
		bIelts.onClick.AddListener (OnIeltsClick);

		bFree.onClick.AddListener (OnFreeClick);
		bInfoOk.onClick.AddListener (OnInfoOkClick);
	}

	/// <summary>
	/// Maps a dropdown index to its lexicon id through the parallel LexiconList and relists the
	/// books.
	/// </summary>
	private void OnLexiconChange(int index)
	{
		tmpLexiconId = LexiconList [index];
		FillListBoxBook (tmpLexiconId);
	}

	/// <summary>
	/// Each lexicon button resets every button's sprite, highlights its own and relists that
	/// lexicon's books; the handlers below follow the same three steps.
	/// </summary>
	void OnFreeClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_FREE);
		FillListBoxBook (Global.LEXICON_FREE);
	}

	void OnPrimaryClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_PRIMARY);
		FillListBoxBook (Global.LEXICON_PRIMARY);
	}

	void OnJuniorClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_JUNIOR);
		FillListBoxBook (Global.LEXICON_JUNIOR);
	}

	void OnSeniorClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_SENIOR);
		FillListBoxBook (Global.LEXICON_SENIOR);
	}

	void OnCet4Click()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_CET4);
		FillListBoxBook (Global.LEXICON_CET4);
	}

	void OnCet6Click()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_CET6);
		FillListBoxBook (Global.LEXICON_CET6);
	}

	void OnToeflClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_TOEFL);
		FillListBoxBook (Global.LEXICON_TOEFL);
	}

	void OnPostClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_POST);
		FillListBoxBook (Global.LEXICON_POST);
	}

	void OnIeltsClick()
	{
		UnSelectLexicon ();
		SelectLexicon (Global.LEXICON_IELTS);
		FillListBoxBook (Global.LEXICON_IELTS);
	}
	/// <summary>
	/// With an unchanged book the scene switches at once; otherwise the wait panel stays up while
	/// LoadAndQuit talks to the server.
	/// </summary>
	void OnOkClick()
	{
		if (Global.User.CurrentBookId != tmpBookId) {
			pWait.SetActive (true);
			StartCoroutine (LoadAndQuit ());
		} else {
			SceneManager.LoadScene ("main");
		}
	}

	/// <summary>
	/// Runs two POSTs in sequence: save the book choice, then load its study record. The local
	/// CurrentBookId is set before either request, so it stays changed even if the server calls
	/// fail.
	/// </summary>
	IEnumerator LoadAndQuit()
	{
		//保存书目的选择
		Global.User.CurrentBookId = tmpBookId;
		Global.Log ("Select Book - " + Global.User.CurrentBookId.ToString ());
		string s=Global.Server+"userconfig.php";
		JSONStr j = new JSONStr ();
		j.Add("act","save");
		j.Add ("id", Global.User.UserId.ToString ());
		j.Add ("pwd",Global.User.PassWord);
		j.Add ("book_id", Global.User.CurrentBookId.ToString ());

		Global.Log ("Save Config:" + s);
		WWW www = Global.POST (s,j);
		yield return www;
		// A failed save is only logged; the coroutine still goes on to load the study record.
		if (!string.IsNullOrEmpty (www.error)) {
			Global.Log (www.error);
		}
		// An empty reply or a non-zero "error" field is logged, and the load step still runs.
		if (www.text.Trim () == "" || www.text == null) {
			Global.Log ("Save config error return null ");
		} else {
			JSONNode jsonNode = JSON.Parse (www.text.Trim ());
			if (jsonNode ["error"].AsInt != 0) {
				Global.Log ("Save Config error - " + www.text.Trim ());
			}
		}


		//加载书目学习记录
		s=Global.Server+"userstudy.php";
		j = new JSONStr ();
		j.Add("act","load");
		j.Add ("id",  Global.User.UserId.ToString());
		j.Add ("pwd", Global.User.PassWord);
		j.Add ("book", Global.User.CurrentBookId.ToString ());

		Global.Log ("Load Book Record:" + s);
		www = Global.POST (s, j);
		// If the load fails, the coroutine ends here: the scene does not change and the wait panel
		// stays visible.
		yield return www;
		if (!string.IsNullOrEmpty (www.error))
			yield break;

		Global.Log ("LoadAndQuit Return:" + www.text);

		// A -1 result from LoadBookRecord also ends the coroutine without leaving the scene.
		if ( Global.LoadBookRecord (www.text) == -1)
			yield break;
		
		SceneManager.LoadScene ("main");
	}

	void OnCancelClick()
	{
		SceneManager.LoadScene ("main");
	}

	/// <summary>
	/// Records the lexicon and swaps the matching button to its "_select" sprite. An id with no
	/// branch here changes only tmpLexiconId.
	/// </summary>
	void SelectLexicon(int LexiconId)
	{
		tmpLexiconId = LexiconId;
		if (LexiconId == Global.LEXICON_FREE) {
			bFree.image.overrideSprite = Resources.Load<Sprite> ("Img/book/bookfree_select");
		}
		if (LexiconId == Global.LEXICON_PRIMARY) {
			bPrimary.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookprimary_select");
		}
		if (LexiconId == Global.LEXICON_JUNIOR) {
			bJunior.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookjunior_select");
		}
		if (LexiconId == Global.LEXICON_SENIOR) {
			bSenior.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/booksenior_select");
		}
		if (LexiconId == Global.LEXICON_CET4) {
			bCet4.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookcet4_select");
		}
		if (LexiconId == Global.LEXICON_CET6) {
			bCet6.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookcet6_select");
		}
		if (LexiconId == Global.LEXICON_TOEFL) {
			bToefl.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/booktoefl_select");
		}
		if (LexiconId == Global.LEXICON_POST) {
			bPost.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookpost_select");
		}
		if (LexiconId == Global.LEXICON_IELTS) {
			bIelts.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookielts_select");
		} 
	}

	/// <summary>
	/// Restores each lexicon button's normal sprite. Buttons whose Enable flag is 0 get the
	/// disabled sprite and have their Button component switched off, so they ignore clicks. The
	/// free button is never disabled.
	/// </summary>
	void UnSelectLexicon()
	{
		bFree.image.overrideSprite = Resources.Load<Sprite> ("book/bookfree");
		if (Global.User.EnablePrimary == 0) {
			bPrimary.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookdisable");
			bPrimary.enabled = false;
		} else {
			bPrimary .image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookprimary");
			bPrimary.enabled = true;
		}
		if (Global.User.EnableJunior == 0) {
			bJunior.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookdisable");
			bJunior.enabled = false;
		} else {
			bJunior .image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookjunior");
			bJunior.enabled = true;
		}
		if (Global.User.EnableSenior == 0) {
			bSenior.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookdisable");
			bSenior.enabled = false;
		} else {
			bSenior .image.overrideSprite = Resources.Load<Sprite> ("Img/Book/booksenior");
			bSenior.enabled = true;
		}
		if (Global.User.EnableCet4 == 0) {
			bCet4.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookdisable");
			bCet4.enabled = false;
		} else {
			bCet4 .image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookcet4");
			bCet4.enabled = true;
		}
		if (Global.User.EnableCet6 == 0) {
			bCet6.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookdisable");
			bCet6.enabled = false;
		} else {
			bCet6 .image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookcet6");
			bCet6.enabled = true;
		}
		if (Global.User.EnableToefl == 0) {
			bToefl.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookdisable");
			bToefl.enabled = false;
		} else {
			bToefl .image.overrideSprite = Resources.Load<Sprite> ("Img/Book/booktoefl");
			bToefl.enabled = true;
		}
		if (Global.User.EnablePost == 0) {
			bPost.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookdisable");
			bPost.enabled = false;
		} else {
			bPost .image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookpost");
			bPost.enabled = true;
		}
		if (Global.User.EnableIelts == 0) {
			bIelts.image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookdisable");
			bIelts.enabled = false;
		} else {
			bIelts .image.overrideSprite = Resources.Load<Sprite> ("Img/Book/bookielts");
			bIelts.enabled = true;
		}

	}

	/// <summary>
	/// Returns 1 when tmpBookList already holds a book with this id, otherwise 0.
	/// </summary>
	int ExistInBookList(int book_id)
	{
		foreach (Global.BookInfo book in tmpBookList) {
			if (book.BookId == book_id)
				return 1;
		}
		return 0;
	}

	//列表书目
	void FillListBoxBook(int lexicon_id)
	{
		//删除旧的item
		tmpBookList.Clear ();

		// Old items are found by their tag, so the "niBook" prefab must carry the "nBookItem" tag
		// to be removed.
		GameObject[] objs = GameObject.FindGameObjectsWithTag ("nBookItem");
		Global.Log (objs.Length);
		foreach (GameObject obj in objs) {
			Destroy (obj);
		}
		// This writes the default book into the user's global state, not just the local list.
		if (Global.User.CurrentBookId == 0)
			Global.User.CurrentBookId = Global.INIT_BOOK_ID;
		//加载属于lexicon_id下的书目
		Global.BookInfo book = Global.GetBookById (Global.User.CurrentBookId);
		// The current book goes first when it belongs to this lexicon, so it becomes item 0, is
		// toggled on, and becomes tmpBookId. It is added without the permission check the other
		// books get.
		if (book.LexiconId == tmpLexiconId) {
			tmpBookList.Add (book);
		}
		for (int i = 0; i < Global.BookList.Count; i++) {
			// The current book is skipped here because it may already have been added above.
			if (Global.BookList [i].BookId != Global.User.CurrentBookId &&
				Global.BookList [i].LexiconId == tmpLexiconId &&
				Global.UserPermission (Global.BookList [i].BookId)) {
				tmpBookList.Add (Global.BookList [i]);
			}
		}
		// The content height matches AddItem's 279-unit spacing, for example 3 books give 837.
		nvBook.GetComponent<RectTransform> ().sizeDelta = new Vector2 (nvBook.GetComponent<RectTransform> ().sizeDelta.x,tmpBookList.Count * 279f);
		for (int i = 0; i <tmpBookList.Count; i++) {
			AddItem (i, "item"+i.ToString (), tmpBookList [i]);
		}
		// An empty list leaves tmpBookId at its previous value.
		if (tmpBookList.Count > 0) {
			tmpBookId = tmpBookList [0].BookId;
		}
		Global.Log ("lexicon: " + tmpLexiconId.ToString () + "  bookId:" + tmpBookId.ToString());
	}

	/// <summary>
	/// Fills a "niBook" toggle. Text children 0, 2 and 3 of the prefab hold the name, lesson count
	/// and validity line, so this depends on the prefab's child order.
	/// </summary>
	void AddItem(int index,string name, Global.BookInfo book) {
		
		//实例化item
		Toggle obj = Instantiate(Resources.Load<Toggle> ("niBook"));

		//命名
		obj.name = name;

		//设置子栏目的信息
		obj.GetComponentsInChildren<Text>()[0].text = book.BookName;

		if (book.LexiconId == Global.LEXICON_FREE) {
			obj.GetComponentsInChildren<Text> () [3].text = "体验课本";
		} else {
			
			// VIP users see no expiry; other users see the expiry date and remaining days from
			// their permission for this book.
			if (Global.User.UserGroup == Global.USER_VIP){
				obj.GetComponentsInChildren<Text> () [3].text = "您是超级用户，当前课本无期限";
			}
			else{
				obj.GetComponentsInChildren<Text> () [3].text = Global.User.GetBookPer(book.BookId).ExpireDate.ToString("yyyy-MM-dd") + "到期   还有" + Global.User.GetBookPer(book.BookId).RemainDay.ToString ()+ "天";
			}
		}
		// Counts the book's lessons by scanning the whole global lesson list.
		int lessonCount = 0;
		foreach (Global.LessonInfo less in Global.LessonList) {
			if (book.BookId == less.BookId)
				lessonCount++;
		}
		obj.GetComponentsInChildren<Text>()[2].text = "总计"+ lessonCount.ToString()+"课";
		// The position is set before parenting, and SetParent with worldPositionStays false keeps
		// it as the local offset inside nvBook; for example item 2 sits at y = -558.
		obj.GetComponent<RectTransform> ().position = new Vector3(0,index * -279f, 0);
		obj.GetComponent<RectTransform> ().localScale = new Vector3(1f,1f,1f);
		obj.GetComponent<RectTransform> ().SetParent (nvBook.transform.GetComponent<RectTransform> (), false);
		// isOn is set before the listener and group are attached, so item 0 starts selected
		// without calling OnBookClick; FillListBoxBook already set tmpBookId for it.
		if (index == 0)
			obj.isOn = true;
		else
			obj.isOn = false;
		// Turning on another toggle in the group turns this one off, which also raises this event;
		// the isOn check means only the newly selected item updates tmpBookId.
		obj.onValueChanged.AddListener ((bool on) => {
			if (obj.isOn) {
				OnBookClick(obj.name);}
		});
		obj.group = tgBook;
		//向list列表添加事件
		obj.GetComponentInChildren<Button> ().onClick.AddListener (()=>{
			OnBookPointClick(name);
		});
	}


	void OnInfoOkClick()
	{
		pInfo.SetActive (false);
	}

	void OnBookPointClick(string name)
	{
		// Removing the four-letter "item" prefix leaves the list index, for example "item12" gives
		// 12.
		int idx = int.Parse (name.Substring (4));

		pInfo.SetActive (true);
		// Rows from the previous opening of the panel are removed by their "niLessonPoint" tag.
		GameObject[] objs = GameObject.FindGameObjectsWithTag ("niLessonPoint");
		Global.Log (objs.Length);
		foreach (GameObject obj in objs) {
			Destroy (obj);
		}
		Global.BookInfo book = tmpBookList [idx];
		PointListHeight = 0;
		// With no intro text, the outline is built from the knowledge points of every question in
		// the book's lessons; otherwise the intro is split on "^^" into one row per part, and
		// empty parts are dropped.
		if (book.Intro.Trim () == "") {
			List<Global.KnowledgeInfo> tmpPointList = new List<Global.KnowledgeInfo> ();
		
			// Question ids from all of the book's lessons are gathered first, and the global
			// question list is then scanned for them.
			List<int> l = new List<int> ();
			foreach (Global.LessonInfo le in Global.LessonList) {
				if (le.BookId == book.BookId) {
					foreach (Global.TinyQuestionInfo tq in le.QuestionList) {
						l.Add (tq.QuestionId);
					}
				}
			}
			foreach (Global.QuestionInfo q in Global.QuestionList) {
				foreach (int qid in l) {
					if (qid == q.QuestionId) {
						foreach (Global.KnowledgeInfo k in q.PointList) {
							// Points are deduplicated here by SubId and ClassId; AddPointItem then
							// also drops points whose displayed name repeats.
							if (FindInTmpList (k, tmpPointList) == false)
								tmpPointList.Add (k);
						}
					}
				}
			}
			// The name list is cleared on each opening so that names from another book do not
			// suppress rows.
			tmpContentList.Clear ();
			for (int i = 0; i < tmpPointList.Count; i++) {
				AddPointItem (i, tmpPointList [i]);
			}
			
		} else {
			int j = 0;
			foreach (string s in book.Intro.Split(new string[]{"^^"}, StringSplitOptions.RemoveEmptyEntries))
			{
				AddPointIntroItem (j, s);
			}
		}
		// The scroll content is sized to the total height built up by the row methods.
		nvPoint.GetComponent<RectTransform> ().sizeDelta = new Vector2 (nvPoint.GetComponent<RectTransform> ().sizeDelta.x,PointListHeight);
		tInfoTitle.text = "本册书知识点提纲";
	}

	/// <summary>
	/// Places an intro row below the previous ones, then advances by the text height plus 70; for
	/// example, texts 50 and 80 high sit at 0 and -120 and give a total of 240.
	/// </summary>
	void AddPointIntroItem(int index,string p)
	{
		//实例化item
		GameObject obj = Instantiate(Resources.Load<GameObject> ("niLessonPoint"));
		//命名
		obj.name = "point" + index.ToString ();
		//设置子栏目的信息
		obj.GetComponentsInChildren<Text>()[0].text = p;
		Debug.Log ("#### AddPointItem " + obj.name);
		obj.GetComponent<RectTransform> ().SetParent (nvPoint.transform.GetComponent<RectTransform> (), false);
		obj.GetComponent<RectTransform> ().localScale = new Vector3(1f,1f,1f);
		obj.GetComponent<RectTransform>().anchoredPosition =  new Vector2 (0f, -PointListHeight);
		PointListHeight += obj.GetComponentsInChildren<Text> () [0].preferredHeight + 70;
	}

	/// <summary>
	/// Joins up to four levels of the point's name with separators from Global.GetSep; levels past
	/// the fourth are not shown, and an empty name list yields an empty name.
	/// </summary>
	void AddPointItem(int index, Global.KnowledgeInfo point)
	{
		String pointName = "";
		List<String> lstPointName = point.GetPointName (0);
		if (lstPointName.Count == 1)
			pointName = lstPointName [0];
		if (lstPointName.Count == 2)
			pointName = lstPointName [0] + Global.GetSep (1, 0) + lstPointName [1];
		if (lstPointName.Count == 3)
			pointName = lstPointName [0] + Global.GetSep (1, 0) + lstPointName [1] + Global.GetSep (2, 0) + lstPointName [2];
		if (lstPointName.Count >= 4)
			pointName = lstPointName [0] + Global.GetSep (1, 0) + lstPointName [1] + Global.GetSep (2, 0) + lstPointName [2] + Global.GetSep (3, 0) + lstPointName [3];

		// A name already in the panel is skipped, so no row is added and the height stays
		// unchanged.
		foreach (String m in tmpContentList) {
			if (pointName == m) {
				Debug.Log("#### tmpContent has added!");
				return;
			}
		}

		tmpContentList.Add (pointName);
		//实例化item
		GameObject obj = Instantiate(Resources.Load<GameObject> ("niLessonPoint"));
		//命名
		obj.name = "point" + index.ToString ();
		//设置子栏目的信息
		obj.GetComponentsInChildren<Text>()[0].text = pointName;
		Debug.Log ("#### AddPointItem " + obj.name);
		obj.GetComponent<RectTransform> ().SetParent (nvPoint.transform.GetComponent<RectTransform> (), false);
		obj.GetComponent<RectTransform> ().localScale = new Vector3(1f,1f,1f);
		obj.GetComponent<RectTransform>().anchoredPosition =  new Vector2 (0f, -PointListHeight);
		// Point rows use a 40-unit gap, compared with 70 for intro rows.
		PointListHeight += obj.GetComponentsInChildren<Text> () [0].preferredHeight + 40;
	}

	/// <summary>
	/// Two knowledge points count as the same when both SubId and ClassId match.
	/// </summary>
	bool FindInTmpList(Global.KnowledgeInfo k, List<Global.KnowledgeInfo> l)
	{
		foreach (Global.KnowledgeInfo k1 in l) {
			if (k1.SubId == k.SubId && k1.ClassId== k.ClassId)
				return true;
		}	
		return false;
	}

	/// <summary>
	/// Records the clicked book as the pending choice; it is saved only when OK is pressed.
	/// </summary>
	void OnBookClick(String name)
	{
		Global.Log ("OnBookClick: " + name);
		int idx = int.Parse (name.Substring (4));
		Global.BookInfo book = tmpBookList [idx];

		tmpBookId = book.BookId;

		Global.Log ("lexicon: " + tmpLexiconId.ToString () + "  bookId:" + tmpBookId.ToString());
	}

}
