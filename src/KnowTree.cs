/*
 * Drives a screen with a back button, an intro popup and three tabbed panels. Start wires every
 * button: each of the ten word buttons opens the same intro panel, whatever name it passes. The
 * intro OK button closes that panel, and Back loads the Main scene. SetPanel keeps one tab active
 * at a time. It reads PageIndex to undo the previously shown tab before showing the new one, so
 * PageIndex must match the visible panel.
 */
using UnityEngine;

public class KnowTree : MonoBehaviour{
	
	public UnityEngine.UI.Button bBack;
	
	/*----------------------------Into---------------------------*/
	public UnityEngine.UI.Button bIntroOk;
	public GameObject pIntro;
	
	/*---------------------------Main Button---------------------*/
	//单词
	public UnityEngine.UI.Button bWord1;
	public UnityEngine.UI.Button bWord2;
	public UnityEngine.UI.Button bWord3;
	public UnityEngine.UI.Button bWord4;
	public UnityEngine.UI.Button bWord5;
	public UnityEngine.UI.Button bWord6;
	public UnityEngine.UI.Button bWord7;
	public UnityEngine.UI.Button bWord8;
	public UnityEngine.UI.Button bWord9;
	public UnityEngine.UI.Button bWord10;
	//句子
	private int PageIndex = 0;
	public UnityEngine.UI.Button bWordPage;
	public UnityEngine.UI.Button bSenPage;
	public UnityEngine.UI.Button bSpellPage;
	public GameObject pWord;
	public GameObject pSen;
	public GameObject pSpell;
	// Use this for initialization
	void Start (){
		//back
		bBack.onClick.AddListener(OnBackClick);
		//into
		bIntroOk.onClick.AddListener(OnIntroOkClick);
		//buttom
		bWordPage.onClick.AddListener(OnWordPageClick);
		bSenPage.onClick.AddListener(OnSenPageClick);
		bSpellPage.onClick.AddListener(OnSpellPageClick);
		//word
		bWord1.onClick.AddListener(()=>{OnButtonClick("word1");});
		bWord2.onClick.AddListener(()=>{OnButtonClick("word2");});
		bWord3.onClick.AddListener(()=>{OnButtonClick("word3");});
		bWord4.onClick.AddListener(()=>{OnButtonClick("word4");});
		bWord5.onClick.AddListener(()=>{OnButtonClick("word5");});
		bWord6.onClick.AddListener(()=>{OnButtonClick("word6");});
		bWord7.onClick.AddListener(()=>{OnButtonClick("word7");});
		bWord8.onClick.AddListener(()=>{OnButtonClick("word8");});
		bWord9.onClick.AddListener(()=>{OnButtonClick("word9");});
		bWord10.onClick.AddListener(()=>{OnButtonClick("word10");});
		
		// Disabling the word tab and showing its panel here matches PageIndex's starting value of
		// 0, which SetPanel relies on to hide the right panel later.
		bWordPage.interactable =false;
		pWord.SetActive(true);
	}
	
	/*-----------------------Main Button--------------------------------*/
	private void OnButtonClick(string buttonName){
		pIntro.SetActive(true);
	}
	private void OnIntroOkClick(){
		Global.Log("click Back");
		pIntro.SetActive(false);
	}
	private void OnBackClick(){
		Global.Log("click Back");
		// Application.LoadLevel switches to the scene named Main, which must be listed in the
		// build settings.
		Application.LoadLevel("Main");
	}
	
	/*--------------------buttom------------------*/
	
	//0:word;1:sentence;2:spell
	private void SetPanel(int index){
		// First re-enables the button and hides the panel of the tab recorded in PageIndex, then
		// disables and shows the requested tab. Picking the current tab hides and re-shows it,
		// with no net change. An index outside 0 to 2 hides the current tab, shows nothing, and is
		// still stored in PageIndex.
		switch(PageIndex){
		case 0:bWordPage.interactable=true;pWord.SetActive(false);break;
		case 1:bSenPage.interactable=true;pSen.SetActive(false);break;
		case 2:bSpellPage.interactable=true;pSpell.SetActive(false);break;
		}
		switch(index){
		case 0:bWordPage.interactable = false;pWord.SetActive(true);break;
		case 1:bSenPage.interactable = false;pSen.SetActive(true);break;
		case 2:bSpellPage.interactable = false;pSpell.SetActive(true);break;
		}	
		PageIndex = index;
	}
	
	private void OnWordPageClick(){
		SetPanel(0);
		pWord.SetActive(true);
		bWordPage.interactable = false;
	}
	private void OnSenPageClick(){
		SetPanel(1);
		pSen.SetActive(true);
		bSenPage.interactable = false;
	}
	private void OnSpellPageClick(){
		SetPanel(2);
		pSpell.SetActive(true);
		bSpellPage.interactable = false;
	}
}
