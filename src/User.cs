/*
 * Fills a profile screen from Global.User once at start and wires the back button to return to the
 * Main scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class User : MonoBehaviour {
    public Text tUserName;
    public Text tNickName;
    public Text tSex;
    public Text tBirthday;
    public Text tCompany;
    public Text tPhone;
    public Text tIntro;
    public Button bBack;
	// Use this for initialization
	void Start () {
        bBack.onClick.AddListener(OnBackClick);
        tUserName.text = Global.User.UserName;
        tNickName.text = Global.User.NickName;
        // Sex code 1 shows the male label, 2 the female label, and any other value the unknown
        // label.
        if(Global.User.Sex==1)
        {
            tSex.text = "男";
        }
        else if(Global.User.Sex==2)
        {
            tSex.text = "女";
        }
        else
        {
            tSex.text = "未知";
        }
        // Only the date part is shown, as year/month/day separated by slashes.
        tBirthday.text = Global.User.Birthday.Date.ToString("yyyy/MM/dd");
        tCompany.text = Global.User.Company;
        tPhone.text = Global.User.Phone;
        tIntro.text = Global.User.Intro;
    }
    void OnBackClick()
    {
        Global.Log("click Back");
        Application.LoadLevel("Main");
    }
}
