/*
 * Holds the application's shared state in static fields: version and platform flags, server
 * endpoints, the signed-in user's profile and counters, and the loaded lists of books, lessons,
 * questions and knowledge points. The lookup helpers scan those lists in order and return null or
 * an empty string when nothing matches. Lesson progress moves both ways in one text format.
 * SaveLessonRecord writes "id,right,wrong,overtime;" per question into a form post, and
 * LoadBookRecord parses that format from a JSON reply back into LessonList, so LessonList must
 * already hold the lessons and their questions.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;


public class Global
{
	/// <summary>
	/// Init fills these three from Application.version at startup; they stay 0 until then.
	/// </summary>
	public static int MajorVer = 0;
	public static int MinorVer = 0;
	public static int RevisionVer = 0;
	public static string SoftName = "grammar";
	public static string SoftFullName = "记忆者语法版";
	public static string ServerPhoneNumber = "4000000000";
	public const int TIME_SCALE = 20; 
	/// <summary>
	/// A value of 1 turns on the Log, Warn and Error wrappers; Init sets it to 1 only when running
	/// in the editor.
	/// </summary>
	public static int DebugMode = 0;
	public static bool FullScreenMode = false;
	public static readonly string DebugFile = "config.txt";
	
	public static Texture2D Welcome=null;
	
	public static string WebServer = "https://www.belvoto.example/api/";
	public static string DataServer = "https://www.belvoto.example/api/grammar/";
	public static string Server = "https://api.belvoto.example/grammar/";
	public static string VoiceServer = "https://belvoto.oss.example/video/grammar/point/";
	
	/// <summary>
	/// Init overwrites this and ClientType with the Android values, in the editor as well as on
	/// devices.
	/// </summary>
	public static string Platform = PLATFORM_ANDROID;
	public const string PLATFORM_WIN = "win";
	public const string PLATFORM_ANDROID = "android";
	public const string PLATFORM_IPHONE = "iphone";
	public const string PLATFORM_IPAD = "ipad";
	public const string PLATFORM_EDITOR = "editor";
	public const int CLIENT_TYPE_WIN = 1;
	public const int CLIENT_TYPE_ANDROID = 2;
	public const int CLIENT_TYPE_IPHONE = 3;
	public const int CLIENT_TYPE_IPAD = 4;
	public const int CLIENT_TYPE_EDITOR = 99;
	public static int ClientType = 0;
	//普通用户和VIP用户
	public const int USER_VIP = 1;
	public const int USER_NORMAL = 3;
	
	public const string NoBreakingSpace = "\u00A0";
	//用于单词文字后距边框空格
	public static DateTime LoginTime = new DateTime(0);
	public static DateTime BelvotoNow = new DateTime(0);
	
	/// <summary>
	/// Per-book access record, found by BookId through User.GetBookPer.
	/// </summary>
	public class BookPer{
		public int BookId;
		public DateTime ExpireDate;
		public int RemainDay;
	}
	
	//box
	public const int INITBOX = 0;
	public const int ALLBOX = 1;
	public const int WHITEBOX = 2;
	public const int YELLOWBOX = 3;
	public const int GREENBOX = 4;
	public const int BLUEBOX = 5;
	public const int PURPLEBOX = 6;

	//词库
	public const int LEXICON_NONE = 0;
	/// <summary>
	/// These ids are not in name order (CET4 is 4, PRIMARY is 5), so compare against the constants
	/// rather than by numeric range.
	/// </summary>
	public const int LEXICON_JUNIOR = 1;
	public const int LEXICON_SENIOR = 2;
	public const int LEXICON_FREE = 3;
	public const int LEXICON_PRIMARY = 5;
	public const int LEXICON_CET4 = 4;
	public const int LEXICON_CET6 = 6;
	public const int LEXICON_POST = 7;
	public const int LEXICON_IELTS = 8;
	public const int LEXICON_TOEFL = 9;

	//免费用户选中的pos wordbook_id
	public const int INIT_BOOK_ID = 30001;
	
	public static int FirstUse = 0;
	//判断是否是用户第一次登陆
	public static int IsFirstLogin = 0;
	
	public static int CurMenuId = 0;
	
	/// <summary>
	/// Each channel is the hex byte divided by 255, so 200/255 gives the C8 and 51/255 the 33 of
	/// FFC833.
	/// </summary>
	public static Color YellowColor = new Color(1f,(200f/255f),(51f/255f));
	//黄色;                FFC833
	public static Color GreenColor = new Color((82f/255f),(209f/255f),(182f/255f));
	//绿色;                52D1B6
	public static Color BlueColor = new Color((65f/255f),(191f/255f),(1f));
	//蓝色;                41BFFF
	public static Color PurpleColor = new Color((202f/255f),(115f/255f),(1f));
	//紫色;                CA73FF
	public static Color GrayColor = new Color((235f/255f),(241f/255f),(1f));
	//                         EBF1FF
	
	public static class User{
		//读取用户的数据.用户已登录.
		public static int UserId = 0;
		public static string UserName = "";
		public static string NickName = "";
		public static string Company = "";
		public static string Intro = "";
		public static string Phone = "";
		
		public static string PassWord;
		public static string DiscuzSalt = "";
		//论坛salt
		public static DateTime ActiveTime = new DateTime(1,1,1,0,0,0);
		//活动时间
		public static int Sex;
		public static DateTime Birthday;
		//级别
		public static int UserGroup;
		public static string RealName = "";
		//真实姓名
		public static int SchoolId = 0;
		public static string SchoolName = "";
		//学校名称
		public static int ClassId = 0;
		public static int TeacherId = 0;
		public static string TeacherName = "";
		//注册时间
		public static DateTime FirstLogin;
		//注册至今连续登录天数
		public static int ContinuousLoginDays;
		//积分
		public static int LoginPoint;
		//是否第一次登陆
		public static bool IsFirstLogin;
		//初级(小学)
		public static int EnablePrimary;
		//初级(中学)
		public static int EnableJunior;
		//高级(高中)
		public static int EnableSenior;
		//7K
		public static int EnableCet4;
		//9K
		public static int EnableCet6;
		//托福
		public static int EnableToefl;
		//雅思
		public static int EnableIelts;
		//考研
		public static int EnablePost;
		
		public static int LogLevel=4;
		//用户是否已经支付过
		public static bool BuySomething = false;
		/// <summary>
		/// UserPermission returns true only for book ids found in this list; a repeated id changes
		/// nothing.
		/// </summary>
		public static List<int> BookPermissionList = new List<int>();
		public static int EnableFree = 1;	//免费
		
		public static int EnableMem = 1;			//记忆
		public static int EnableDivide = 1;		//区分
		
		public static int CurrentStatus;					//用户状态
		/// <summary>
		/// Starts at INIT_BOOK_ID and is sent to the server as book_id by SaveConfig.
		/// </summary>
		public static int CurrentBookId = Global.INIT_BOOK_ID;			//最后打开的单词本
		public static int CurrentLessonId = 1;
		public static int LoginTimes;							//用户登陆总次数
		public static DateTime LastLogin;						//最后一次登陆
		public static DateTime LastLogout;						//最后一次退出
		//参数
		public static int EnableSound;
		public static int EnableAssistant;
		//助手面板
		public static int EnableAnima;
		//按钮动画
		public static int Ipa;//音标
		public static string VoiceEngine;
		public static string Assistant;
		public static int EnableAutoPlan;//玉米
		//统计
		public static int AllQuestion = 0;
		public static int CompleteQuestion = 0;
		public static int AllLesson = 0;
		public static int CompleteLesson = 0;
		public static int StudySecTotal = 0;
		public static int ValidSecTotal = 0;
		public static int ClickTimesTotal = 0;
		public static int RightClickTotal = 0;
		public static int WrongClickTotal = 0;
		public static int OuttimeTimesTotal = 0;
		/// <summary>
		/// The *Today counters are sent with every lesson save by SaveLessonRecord.
		/// </summary>
		public static int StudySecToday = 0;
		public static int ValidSecToday = 0;
		public static int ClickTimesToday = 0;
		public static int RightClickToday = 0;
		public static int WrongClickToday = 0;
		public static int OuttimeTimesToday = 0;
		public static int AvatarStatus;
		
		/// <summary>
		/// Returns the first BookPerList entry with this BookId, or null when none matches, so
		/// callers must check for null before reading ExpireDate.
		/// </summary>
		public static BookPer GetBookPer(int BookId){
			foreach(BookPer bp in BookPerList){
				if(BookId==bp.BookId){
					return bp;
				}
			}
			return null;
		}
		
		public static List<BookPer> BookPerList = new List<BookPer>();
	}
	
	/// <summary>
	/// One question with four choices; PointList links it to the knowledge points it tests.
	/// </summary>
	public class QuestionInfo{
		public int QuestionId;
		public List<KnowledgeInfo> PointList = new List<KnowledgeInfo>();
		public int QuestionType;
		public string Content;
		public string ChoiceA;
		public string ChoiceB;
		public string ChoiceC;
		public string ChoiceD;
		public string Explain;
		public int LexiconId;
	}
	
	/// <summary>
	/// SubId and ClassId each pack three levels as decimal digit groups: the part above 10000, the
	/// hundreds pair and the units pair.
	/// </summary>
	public class KnowledgeInfo{
		public int SubId;
		public int ClassId;
		public string Content;
		public KnowledgeInfo FormerPoint1;
		public KnowledgeInfo FormerPoint2;
		public KnowledgeInfo LatterPoint1;
		public KnowledgeInfo LatterPoint2;
		
		/// <summary>
		/// Splits SubId into [level1, level2, level3]: 10203 gives [1, 2, 3], 10200 gives [1, 2, 0]
		/// and 10000 gives [1, 0, 0]. A zero part means that level is absent.
		/// </summary>
		public List<int> GetSub(){
			List<int> li = new List<int>();
			if(SubId%10000==0){
				li.Add(SubId/10000);
				li.Add(0);
				li.Add(0);
				return li;
			}else if(SubId%100==0){				
				li.Add(SubId/10000);
				li.Add((SubId -(SubId/10000)*10000)/100);
				li.Add(0);
				return li;
			}else{
				li.Add(SubId/10000);
				li.Add((SubId -(SubId/10000)*10000)/100);
				// Subtracting SubId rounded down to a hundred keeps the last two digits, e.g.
				// 10203 - 10200 = 3.
				li.Add(SubId -(SubId/100)*100);
				return li;
			}
		}
		/// <summary>
		/// Same three-level split as GetSub, applied to ClassId; ClassId 0 gives [0, 0, 0], which
		/// GetPointName treats as having no class levels.
		/// </summary>
		public List<int> GetClass(){
			List<int> li = new List<int>();
			if(ClassId%10000==0){
				li.Add(ClassId/10000);
				li.Add(0);
				li.Add(0);
				return li;
			}else if(ClassId%100==0){
				li.Add(ClassId/10000);
				li.Add((ClassId -(ClassId/10000)*10000)/100);
				li.Add(0);
				return li;
			}else{
				li.Add(ClassId/10000);
				li.Add((ClassId -(ClassId/10000)*10000)/100);
				li.Add(ClassId -(ClassId/100)*100);
				return li;
			}
		}
		
		/// <summary>
		/// Builds display labels from the broadest level down, each looked up in KnowledgeList by
		/// its sub code and class code. With SubId 10203 and ClassId 0 the list is the content of
		/// (10000,0), then "2"+keyword+content of (10200,0), then "2.3"+keyword+content of
		/// (10203,0). Class lines follow only for non-zero class parts.
		/// </summary>
		public List<string> GetPointName(int mode = 0){
			// Rich-text tag that inserts a white letter a between the number and the text;
			// ReplaceSpace uses the same spacer.
			string keyword = "<color='#FFFFFF'>a</color>";
			List<int> subId = GetSub();
			List<int> classId = GetClass();
			List<string> li = new List<string>();
			
			li.Add(GetPointContent(subId[0]*10000,0));
			if(subId[1]!=0) li.Add(subId[1].ToString()+ keyword + GetPointContent(subId[0]*10000 + subId[1]*100,0));
			if(subId[2]!=0) li.Add(subId[1].ToString()+"."+ subId[2].ToString()+ keyword + GetPointContent(subId[0]*10000 + subId[1]*100 + subId[2],0));
			// Class-level lookups keep the full three-part sub code and add the class code, so
			// ClassId 10000 under SubId 10203 is found at (10203, 10000) and labelled "2.3.1".
			if(classId[0]!=0) li.Add(subId[1].ToString()+"."+subId[2].ToString()+"."+classId[0].ToString()+ keyword + GetPointContent(subId[0]*10000 + subId[1]*100 + subId[2],classId[0]*10000));
			if(classId[1]!=0) li.Add(GetPointContent(subId[0]*10000 + subId[1]*100 + subId[2],classId[0]*10000 + classId[1]*100));
			if(classId[2]!=0) li.Add(GetPointContent(subId[0]*10000 + subId[1]*100 + subId[2],classId[0]*10000 + classId[1]*100 + classId[2]));
			
			return li;
		}
		
	}
	
	//知识点描述
	public static List<KnowledgeInfo> KnowledgeList = new List<KnowledgeInfo>();
	
	/// <summary>
	/// Progress for one lesson. LoadBookRecord overwrites BoxId, the counters, StudyTime and
	/// StudyLoop from the server, and SaveLessonRecord sends them back.
	/// </summary>
	public class LessonInfo
	{
		//ID
		public int LessonId;
		//名字
		public string LessonName = "";
		//单词本号
		public int BookId;
		//课号
		public int LessonNumber;
		//箱号
		public int BoxId;
		//统计属性
		public int Right;
		public int Wrong;
		public int Overtime;
		//学习时间
		public DateTime StudyTime;
		//单词学习列表
		public List<TinyQuestionInfo> QuestionList = new List<TinyQuestionInfo>();
		public int StudyLoop;
	}

	/// <summary>
	/// Per-question counters inside a lesson, serialised as "id,right,wrong,overtime;".
	/// </summary>
	public class TinyQuestionInfo
	{
		public int QuestionId;
		//统计属性
		public int Right;
		public int Wrong;
		public int Overtime;
	}
	
	public class BookInfo{
		public int BookId;
		public string BookName;
		public string Intro;
		public int LexiconId;
		public int BookVer;
	}
	
	/// <summary>
	/// Entries are plain strings and some end in a letter, so treat them as text, not as numbers.
	/// </summary>
	public static List<string> VideoList = new List<string>(){
		"00000000000",
"10000000000",
"10102010000",
"10102020000",
"10102030000",
"10103000000",
"10104000000",
"10200000000",
"10201000000a",
"10201000000b",
"10202000000",
"10203000000",
"10302000000",
"10303000000",
"10304000000",
"10503000000",
"10503010000",
"10503020000",
"10503030000",
"10505030100",
"10505030200",
"10505030400",//特殊疑问句-原因
"10505030500",//特殊疑问句-方法
"10505050000",
"10602000000",
"10602010000",
"10602020000",
"10602030000",
"10602040000",
"10602050000",
"10602060000",
"10602070000",
"10602080000",//动词名词化句法-主语从句
"10602100000",
"10603000000",
"10603010000a",//动词名词化句法-同位语从句-名
"10603010000b",//动词名词化句法-同位语从句-形替
"10603010000c",//动词名词化句法-同位语从句-副
"10604000000",
"10604010000",
"10605000000",
"10605010200",
"10605010300",
"10605010400",
"10605020200",
"10605020300",
"10605020400",
"10605040101",
"10605040102",
"10605040103",
"10605040104",
"10605040105",
"10701010000",
"10701020000",
"10701030000",
"10701040000",
"10800000000",
"10801010000",
"10801020000",
"10801030000",
"10801040000",
"10902000000",
"20200000000",
"20201010000",
"20201010100",
"20201010200",
"20201020000",
"20201020100",
"20201030000",
"20201040000",
"20201040100",
"20201050000",
"20203010300",
"20203010400",
"20203010500",
"20203010600",
"20203010700",
"20203010800",
"20203010900",
"20203011000",
"20203020100",
"20203020200",
"20203030000",
"20203030100",
"20203030200",
"20203040000",
"20203040100",
"20203040200",
"20203050000",
"20203050200",
"20203060100",
"20203060300",
"20203060400",
"20203060500",
"20203060600",
"20203060600b",
"20203060900",
"20203061000",
"20203061200",
"20203061300",
"20203061400"
	};

	//所有关卡
	public static List<LessonInfo> LessonList = new List<LessonInfo>();
	//所有书本
	public static List<BookInfo> BookList = new List<BookInfo>();
	//所有单词
	public static List<QuestionInfo> QuestionList = new List<QuestionInfo>();
	
	/// <summary>
	/// Scans BookList in order and returns the first book with this id, or null.
	/// </summary>
	public static BookInfo GetBookById(int bookId)
	{
		foreach(BookInfo ld in BookList){
			if(ld.BookId == bookId){
				return ld;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Needs an exact match on both codes. A miss returns an empty string rather than null, so
	/// GetPointName still adds a label with no text.
	/// </summary>
	public static string GetPointContent(int subId , int classId){
		foreach(KnowledgeInfo ld in KnowledgeList){
			if((ld.SubId == subId) && (ld.ClassId == classId)){
				return ld.Content;
			}
		}
		return "";
	}
	
	/// <summary>
	/// Scans QuestionList in order; returns null when the id is not loaded.
	/// </summary>
	public static QuestionInfo GetQuestion(int QuestionId)
	{
		foreach (QuestionInfo ld in QuestionList)
		{
			if(QuestionId == ld.QuestionId)return ld;
		}
		return null;
	}
	
	//判断用户有没有购买某本单词
	public static bool UserPermission(int bookId){
		// Returns true as soon as bookId appears in BookPermissionList; an empty list denies every
		// book.
		foreach(int li in User.BookPermissionList){
			if(li == bookId){
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Hashes the UTF-8 bytes of input and returns 32 lowercase hex characters, two per byte via
	/// the "x2" format. Any failure, including a null input, is rethrown as a plain Exception that
	/// carries only the original message.
	/// </summary>
	public static string Md5(string input)
	{
		try{
			MD5 md5 = MD5.Create ();
			//将字符串转换成字节数组 
			byte[] buffer = Encoding.UTF8.GetBytes(input);
			byte[] newBuffer = md5.ComputeHash(buffer);//hash运算 
			//字节数组转换成字符串 
			StringBuilder sb = new StringBuilder();
			
			for (int i = 0; i < newBuffer.Length; i++){
				sb.Append(newBuffer[i].ToString("x2"));
			}
			return sb.ToString();
		}
		catch(Exception e){
			throw new Exception("Md5() fail,error:" + e.Message);
		}
	}
	
	/// <summary>
	/// True only for a non-empty run of ASCII letters; accented or non-Latin letters and the empty
	/// string give false.
	/// </summary>
	public static bool IsLetter(string input){
		Regex letters = new Regex(@"^[A-Za-z]+$");
		return letters.IsMatch(input);
	}
	
	/// <summary>
	/// Keeps a space only when both neighbours are ASCII letters and swaps every other space for
	/// the white "a" rich-text spacer. For example, "a b, c" becomes "a b," + spacer + "c". A
	/// leading or trailing space is always replaced because it lacks one neighbour.
	/// </summary>
	public static string ReplaceSpace(string input)
	{
		string result = "";
		for(int i=0;i<input.Length;i++){
			if((input[i].ToString() == " ")){
				if((i>0)&&(i<input.Length-1)){
					if(IsLetter(input[i-1].ToString())){
						if(IsLetter(input[i+1].ToString())){
							result = result + " ";
							continue;
						}
					}
				}
				result = result + "<color='#FFFFFF'>a</color>";
			}else{
				result = result + input[i].ToString();
			}
		}
		return result;
	}
	/// <summary>
	/// Copies each key/value pair of json into a form field and returns a new WWW, which starts the
	/// request when it is constructed; callers wait on or poll the returned object.
	/// </summary>
	public static WWW POST(string url, JSONStr json)
	{
		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string,string> kv in json){
			form.AddField(kv.Key,kv.Value);
		}
		return new WWW(url,form);
	}
	
	
	//保存Config
	public static WWW SaveConfig(){
		// Sends the quit action with the user's id, password, sound setting and current book, so
		// the server can store these settings.
		JSONStr json = new JSONStr();
		json.Add("act","quit");
		json.Add("id",User.UserId.ToString());
		json.Add("pwd",User.PassWord);
		json.Add("is_enable_sound",User.EnableSound.ToString());
		json.Add("book_id",User.CurrentBookId.ToString());
		string url = Server + "userconfig.php";
		Global.Log("SaveConfig:"+url);
		return POST(url,json);
	}
	
	/// <summary>
	/// Flattens each question's counters into "id,right,wrong,overtime;", so questions 12 (1,0,0)
	/// and 15 (0,2,1) give "12,1,0,0;15,0,2,1;". It posts this with the lesson totals and the
	/// user's today counters.
	/// </summary>
	public static WWW SaveLessonRecord(LessonInfo currentLesson)
	{
		//word status
		string status = "";
		foreach(TinyQuestionInfo lii in currentLesson.QuestionList){
			status = status + lii.QuestionId.ToString() + "," + lii.Right.ToString() + "," + lii.Wrong.ToString() + "," + lii.Overtime.ToString() + ";";
		}
		
		JSONStr json = new JSONStr();
		json.Add("act","save");
		json.Add("id",User.UserId.ToString());
		json.Add("pwd",User.PassWord);
		json.Add("book_id",currentLesson.BookId.ToString());
		json.Add("lesson_id",currentLesson.LessonId.ToString());
		json.Add("box_id",currentLesson.BoxId.ToString());
		json.Add("study_loop",currentLesson.StudyLoop.ToString());
		json.Add("question_status",status);
		json.Add("right",currentLesson.Right.ToString());
		json.Add("wrong",currentLesson.Wrong.ToString());
		json.Add("overtime",currentLesson.Overtime.ToString());
		json.Add("valid_sec",User.ValidSecToday.ToString());
		json.Add("wrong_today",User.WrongClickToday.ToString());
		json.Add("right_today",User.RightClickToday.ToString());
		json.Add("click_today",User.ClickTimesToday.ToString());
		json.Add("outtime_today",User.OuttimeTimesToday.ToString());
		string url = Server + "userstudy.php";
		
		Global.Log("SaveLessonRecord :"+url);
		
		return POST(url,json);
	}
	
	/// <summary>
	/// Returns -1 for an empty reply or a non-zero error field, and 0 otherwise, even when no
	/// lesson matched.
	/// </summary>
	public static int LoadBookRecord(string result){
		if(result==null||result.Trim() =="") return -1;
		JSONNode data1 = JSON.Parse(result.Trim());
		
		if(data1 ["error"].AsInt != 0)
			return -1;
		if(data1 ["lesson_list"].Count == 0)
			return 0;
		
		for (int i=0; i<data1["lesson_list"].Count; i++) {
			foreach(LessonInfo l in LessonList){
				// A server entry updates every LessonList lesson with the same book_id and
				// lesson_id; entries with no matching lesson are ignored.
				if(l.BookId == data1 ["lesson_list"] [i] ["book_id"].AsInt && l.LessonId == data1 ["lesson_list"] [i] ["lesson_id"].AsInt){
					l.BoxId = data1 ["lesson_list"] [i] ["box_id"].AsInt;
					l.Right = data1 ["lesson_list"] [i] ["right"].AsInt;
					l.Wrong = data1 ["lesson_list"] [i] ["wrong"].AsInt;
					l.Overtime = data1 ["lesson_list"] [i] ["overtime"].AsInt;
					// Convert.ToDateTime parses with the current culture and throws on text it
					// cannot read.
					l.StudyTime = Convert.ToDateTime(data1 ["lesson_list"] [i] ["study_time"].Value);
					l.StudyLoop = data1 ["lesson_list"] [i] ["study_loop"].AsInt;
					if(data1 ["lesson_list"] [i] ["question_status"].Value !="" && data1 ["lesson_list"] [i] ["question_status"].Value != null){
						
						// The trailing ';' leaves an empty last segment, which the loop skips:
						// "12,1,0,0;" splits into "12,1,0,0" and "".
						string[] status_list = data1 ["lesson_list"] [i] ["question_status"].Value.Split(new Char[] { ';' });
						string[] tqi;
						foreach(string s in status_list){
							if(s=="")continue;
							tqi = s.Split(new Char[]{','});
							int qid = int.Parse(tqi[0]);
							// Only questions already in the lesson's QuestionList receive
							// counters, and ids not found there are dropped. A segment with fewer
							// than four numeric fields throws from int.Parse or the array index.
							foreach(TinyQuestionInfo q in l.QuestionList){
								if(q.QuestionId == qid){
									q.Right = int.Parse(tqi[1]);
									q.Wrong = int.Parse(tqi[2]);
									q.Overtime = int.Parse(tqi[3]);
								}
							}
						}
					}
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Returns two newlines followed by num spaces: num 3 gives "\n\n" plus three spaces, and zero
	/// or a negative num gives just the two newlines.
	/// </summary>
	public static string GetSep(int num, int mode = 0){
		string sep = "\n\n";
		for(int i = 0; i<num; i++){
			sep = sep + " ";
		}
		return sep;
	}
	//获取Android版本
	public static int GetSDKInt()
	{
		// Reads android.os.Build.VERSION.SDK_INT through JNI; the using block disposes the Java
		// class handle after the read.
		using(AndroidJavaClass clz = new AndroidJavaClass("android.os.Build$VERSION"))
		{
			return clz.GetStatic<int>("SDK_INT");
		}
	}
	//log
	public static void Log(object log)
	{
		// Prints nothing unless DebugMode is exactly 1.
		if(DebugMode == 1)
			Debug.Log(log);
	}
	/// <summary>
	/// Same DebugMode gate as Log, at warning level.
	/// </summary>
	public static void Warn(object log)
	{
		if(DebugMode == 1)
			Debug.LogWarning(log);
	}
	/// <summary>
	/// Same DebugMode gate as Log, at error level.
	/// </summary>
	public static void Error(object log)
	{
		if(DebugMode == 1)
			Debug.LogError(log);
	}
}
