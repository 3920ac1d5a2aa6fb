/*
 * Signs the user in and loads what the app needs before its main scene. Start reads optional
 * server addresses from a Name=Value file in the persistent folder, prefills the saved credentials
 * and hooks the button; a tap checks the fields and starts LoginAndLoad. That coroutine posts the
 * login and fills Global's user, book, lesson, question and knowledge lists from the reply. It
 * then posts a load of the current book's records and opens Main only when both requests succeed.
 * A network or server error leaves the user on this scene with a message in tInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Start scene: reads the server setting, logs the user in, fills Global with the user, books,
/// lessons, questions and knowledge points, loads the current book's records and opens Main.
/// </summary>
public class Login : MonoBehaviour {
	public InputField iUserName;
	public InputField iPassword;
	public Button bLogin;
	public Text tInfo;

	void Start () {
		//读取服务器配置 Name=Value
		string config = Application.persistentDataPath + "/" + Global.DebugFile;
		if (File.Exists (config)) {
			foreach (string line in File.ReadAllLines (config)) {
				// The split stops at the first '=', so a value may itself hold '=': "Server=a=b"
				// sets Server to "a=b".
				string[] kv = line.Split (new char[]{'='}, 2);
				// Lines without '=' are skipped, and names other than the four below are ignored.
				if (kv.Length < 2) continue;
				switch (kv [0].Trim ()) {
				case "WebServer": Global.WebServer = kv [1].Trim (); break;
				case "Server": Global.Server = kv [1].Trim (); break;
				case "DataServer": Global.DataServer = kv [1].Trim (); break;
				case "VoiceServer": Global.VoiceServer = kv [1].Trim (); break;
				}
			}
		}
		iUserName.text = PlayerPrefs.GetString ("user_name", "");
		iPassword.text = PlayerPrefs.GetString ("user_pwd", "");
		// FirstUse is 1 until something has stored first_use.
		Global.FirstUse = PlayerPrefs.GetInt ("first_use", 1);
		bLogin.onClick.AddListener (OnLoginClick);
	}

	void OnLoginClick () {
		// Only the user name is trimmed for this check, so a password made of spaces passes.
		if (iUserName.text.Trim () == "" || iPassword.text == "") {
			tInfo.text = "请输入用户名和密码";
			return;
		}
		tInfo.text = "正在登录......";
		StartCoroutine (LoginAndLoad ());
	}

	IEnumerator LoginAndLoad () {
		JSONStr json = new JSONStr ();
		json.Add ("act", "login");
		json.Add ("name", iUserName.text.Trim ());
		json.Add ("pwd", iPassword.text);
		string url = Global.Server + "userinfo.php";
		Global.Log ("Login:" + url);
		WWW www = Global.POST (url, json);
		yield return www;
		// A transport error or an empty body counts as a network failure; any other body is parsed
		// below.
		if (!string.IsNullOrEmpty (www.error) || www.text.Trim () == "") {
			Global.Log (www.error);
			tInfo.text = "网络错误，请重试";
			yield break;
		}
		JSONNode data = JSON.Parse (www.text.Trim ());
		// A nonzero error shows the server's info text and stops before Global is touched.
		if (data ["error"].AsInt != 0) {
			tInfo.text = data ["info"];
			yield break;
		}
		FillUser (data ["user"]);
		Global.BelvotoNow = Convert.ToDateTime (data ["now"].Value);
		// Each list is cleared before it is filled, so signing in again does not duplicate
		// entries.
		Global.BookList.Clear ();
		for (int i = 0; i < data ["book_list"].Count; i++) {
			JSONNode b = data ["book_list"] [i];
			Global.BookInfo book = new Global.BookInfo ();
			book.BookId = b ["book_id"].AsInt;
			book.BookName = b ["book_name"];
			book.Intro = b ["intro"];
			book.LexiconId = b ["lexicon_id"].AsInt;
			book.BookVer = b ["book_ver"].AsInt;
			Global.BookList.Add (book);
		}
		Global.LessonList.Clear ();
		for (int i = 0; i < data ["lesson_list"].Count; i++) {
			JSONNode l = data ["lesson_list"] [i];
			Global.LessonInfo lesson = new Global.LessonInfo ();
			lesson.LessonId = l ["lesson_id"].AsInt;
			lesson.LessonName = l ["lesson_name"];
			lesson.BookId = l ["book_id"].AsInt;
			lesson.LessonNumber = l ["lesson_number"].AsInt;
			// A lesson keeps only question ids; the full questions go to Global.QuestionList
			// below.
			for (int j = 0; j < l ["question_list"].Count; j++) {
				Global.TinyQuestionInfo q = new Global.TinyQuestionInfo ();
				q.QuestionId = l ["question_list"] [j].AsInt;
				lesson.QuestionList.Add (q);
			}
			Global.LessonList.Add (lesson);
		}
		Global.QuestionList.Clear ();
		for (int i = 0; i < data ["question_list"].Count; i++) {
			JSONNode q = data ["question_list"] [i];
			Global.QuestionInfo question = new Global.QuestionInfo ();
			question.QuestionId = q ["question_id"].AsInt;
			question.QuestionType = q ["question_type"].AsInt;
			question.Content = q ["content"];
			question.ChoiceA = q ["choice_a"];
			question.ChoiceB = q ["choice_b"];
			question.ChoiceC = q ["choice_c"];
			question.ChoiceD = q ["choice_d"];
			question.Explain = q ["explain"];
			question.LexiconId = q ["lexicon_id"].AsInt;
			for (int j = 0; j < q ["point_list"].Count; j++) {
				question.PointList.Add (NewPoint (q ["point_list"] [j]));
			}
			Global.QuestionList.Add (question);
		}
		Global.KnowledgeList.Clear ();
		for (int i = 0; i < data ["point_list"].Count; i++) {
			Global.KnowledgeList.Add (NewPoint (data ["point_list"] [i]));
		}
		// The stored password is Md5(Md5(plain) + salt), and the load request below sends it as
		// pwd in place of the plain text; this line must follow FillUser, which sets DiscuzSalt.
		Global.User.PassWord = Global.Md5 (Global.Md5 (iPassword.text) + Global.User.DiscuzSalt);
		// Credentials are saved only after the server has accepted them.
		PlayerPrefs.SetString ("user_name", iUserName.text.Trim ());
		PlayerPrefs.SetString ("user_pwd", iPassword.text);

		//加载当前书目学习记录
		json = new JSONStr ();
		json.Add ("act", "load");
		json.Add ("id", Global.User.UserId.ToString ());
		json.Add ("pwd", Global.User.PassWord);
		// The book is the book_id that FillUser read from the login reply.
		json.Add ("book", Global.User.CurrentBookId.ToString ());
		url = Global.Server + "userstudy.php";
		Global.Log ("Load Book Record:" + url);
		www = Global.POST (url, json);
		yield return www;
		// Only a result of -1 from LoadBookRecord stops the sign-in here.
		if (Global.LoadBookRecord (www.text) == -1) {
			tInfo.text = "网络错误，请重试";
			yield break;
		}
		// Main opens only after both requests, with Global already filled.
		Application.LoadLevel ("Main");
	}

	/// <summary>
	/// Copies the login reply's user object into Global.User, replacing both permission lists
	/// rather than adding to them.
	/// </summary>
	void FillUser (JSONNode u) {
		Global.User.UserId = u ["user_id"].AsInt;
		Global.User.UserName = u ["user_name"];
		Global.User.NickName = u ["nick_name"];
		Global.User.Sex = u ["sex"].AsInt;
		Global.User.Birthday = Convert.ToDateTime (u ["birthday"].Value);
		Global.User.Phone = u ["phone"];
		Global.User.Intro = u ["intro"];
		Global.User.SchoolName = u ["school_name"];
		Global.User.UserGroup = u ["user_group"].AsInt;
		Global.User.ContinuousLoginDays = u ["continuous_login_days"].AsInt;
		Global.User.LoginPoint = u ["login_point"].AsInt;
		Global.User.DiscuzSalt = u ["discuz_salt"];
		Global.User.CurrentBookId = u ["book_id"].AsInt;
		Global.User.EnableSound = u ["is_enable_sound"].AsInt;
		Global.User.EnablePrimary = u ["enable_primary"].AsInt;
		Global.User.EnableJunior = u ["enable_junior"].AsInt;
		Global.User.EnableSenior = u ["enable_senior"].AsInt;
		Global.User.EnableCet4 = u ["enable_cet4"].AsInt;
		Global.User.EnableCet6 = u ["enable_cet6"].AsInt;
		Global.User.EnableToefl = u ["enable_toefl"].AsInt;
		Global.User.EnableIelts = u ["enable_ielts"].AsInt;
		Global.User.EnablePost = u ["enable_post"].AsInt;
		Global.User.AllLesson = u ["all_lesson"].AsInt;
		Global.User.CompleteLesson = u ["complete_lesson"].AsInt;
		Global.User.AllQuestion = u ["all_question"].AsInt;
		Global.User.CompleteQuestion = u ["complete_question"].AsInt;
		Global.User.BookPermissionList.Clear ();
		for (int i = 0; i < u ["book_permission"].Count; i++) {
			Global.User.BookPermissionList.Add (u ["book_permission"] [i].AsInt);
		}
		Global.User.BookPerList.Clear ();
		for (int i = 0; i < u ["book_per"].Count; i++) {
			Global.BookPer bp = new Global.BookPer ();
			bp.BookId = u ["book_per"] [i] ["book_id"].AsInt;
			bp.ExpireDate = Convert.ToDateTime (u ["book_per"] [i] ["expire_date"].Value);
			bp.RemainDay = u ["book_per"] [i] ["remain_day"].AsInt;
			Global.User.BookPerList.Add (bp);
		}
	}

	/// <summary>
	/// Builds one knowledge point; used both for a question's points and for the global list.
	/// </summary>
	Global.KnowledgeInfo NewPoint (JSONNode p) {
		Global.KnowledgeInfo k = new Global.KnowledgeInfo ();
		k.SubId = p ["sub_id"].AsInt;
		k.ClassId = p ["class_id"].AsInt;
		k.Content = p ["content"];
		return k;
	}
}
