/*
 * Draws one lobby stake button. Setup shows the formatted tai and de values and the optional
 * condition and needed-coin labels, tints everything grey when inactive, and builds the stage
 * number from digit sprites. Two sets of word sprites, tw and en, are chosen by the language
 * setting on each Setup, and only the parent of the chosen set is shown. When an active button is
 * released without a drag, it plays a click and passes its stage to d_OnItemClick.
 */
using System;
using UnityEngine;
using GameSecurity;
using DarkTonic.MasterAudio;

public class MainHallButton : MBehaviour {

   public GameObject m_CoinUp;
   public GameObject m_ExpUp;
   public UITexture buttonTexture;
   public UISprite buttonSprite;
   public UILabel m_TaiValue;
   public UILabel m_DeValue;
   public UILabel m_Condition;
   public UILabel m_needCoin;
   public GameObject grey;
   public UISprite[] tw_word = new UISprite[4];
   public UISprite[] en_word = new UISprite[3];
   /// <summary>
   /// Points at tw_word or en_word after UpdateLocalized; the initial array is replaced on the
   /// first Setup.
   /// </summary>
   private UISprite[] m_word = new UISprite[4];
   public Action<int> d_OnItemClick;

   private string m_Key;
   private bool active = false;
    private bool isDragged = false;
    private int stage;

    /// <summary>
    /// Indexed by digit 0..9.
    /// </summary>
    private static string[] numSprite = new string[]{"PICCmn08j", "PICCmn08a", "PICCmn08b", "PICCmn08c", "PICCmn08d", "PICCmn08e", "PICCmn08f", "PICCmn08g", "PICCmn08h", "PICCmn08i"};

    private void UpdateLocalized(){
		// Any language other than "en", including "jp", uses the tw set.
		m_word = SystemSettings.SettingData.instance.language == "en" ? en_word : tw_word;
        tw_word[0].transform.parent.gameObject.SetActive(SystemSettings.SettingData.instance.language != "en");
        en_word[0].transform.parent.gameObject.SetActive(SystemSettings.SettingData.instance.language == "en");
    }

   /// <summary>
   /// The grey object is always hidden here; an inactive button is shown by colour tint instead.
   /// i_key is only stored.
   /// </summary>
   public void Setup(double i_Tai, double i_De, string i_Condition, string i_needCoin, int i_Stage, string i_key, bool _active)
   {
        active = _active;
        m_Key = i_key;
        stage = i_Stage;
        UpdateLocalized();
        grey.SetActive(false);
		buttonTexture.color = active ? Color.white : Color.grey;
		buttonSprite.color = active ? Color.white : Color.grey;
        m_TaiValue.text = StringFunction.MjCoinString(i_Tai);
        m_DeValue.text = StringFunction.MjCoinString(i_De);

        if (i_Condition != null)
        {
            m_Condition.text = i_Condition;
            m_Condition.SetActive(true);
        }
        else
        {
            m_Condition.SetActive(false);
        }

        if (i_needCoin != null)
        {
            m_needCoin.text = i_needCoin;
            m_needCoin.SetActive(true);
        }
        else
        {
            m_needCoin.SetActive(false);
        }

        // The stage is shown 1-based, e.g. stage 0 draws 1.
        SetStageWord(i_Stage+1);

        foreach (var w in m_word) {
			w.color = active ? Color.white : Color.grey;
        }
   }

    /// <summary>
    /// Splits the number into tens w1 and ones w2, e.g. 23 gives 2 and 3. In the tw layout
    /// m_word[0] and m_word[3] frame the digit sprites m_word[1] and m_word[2]. Since numSprite has
    /// ten entries, i_num must stay below 100.
    /// </summary>
    private void SetStageWord(int i_num)
    {
        UInt32 w1 = (UInt32) i_num / 10;
        UInt32 w2 = (UInt32) i_num % 10;

        if(SystemSettings.SettingData.instance.language == "en") {
            SetStageWordEn(i_num, (int) w1, (int) w2);
            return;
        }
        
        // Stage 40 uses four fixed sprites at -96, -32, 32 and 96, with a different third sprite
        // for "jp".
        if (i_num == 40)
        {
            m_word[1].gameObject.SetActive(true);
            m_word[0].transform.localPosition = Vector3.right * -96;
            m_word[3].transform.localPosition = Vector3.right * 96;
            m_word[1].transform.localPosition = new Vector3(-32, 0, 0);
            m_word[2].transform.localPosition = new Vector3(32, 0, 0);
            
            m_word[0].spriteName = "PICCmn09e";
            m_word[1].spriteName = "PICCmn09f";
            m_word[2].spriteName = SystemSettings.SettingData.instance.language == "jp"? "PICCmn09c":"PICCmn09b";
            m_word[3].spriteName = "PICCmn09g";
            for (int i = 0; i < m_word.Length; i++)
            {
                m_word[i].MakePixelPerfect();
            }

            return;
        }

        m_word[0].spriteName = "PICCmn09a";
        m_word[3].spriteName = "PICCmn09b";
        
        // Above 10, both digit slots show at ±32. At 10 or below only m_word[2] shows, centred,
        // with the frame at ±68, so 10 draws numSprite[0] alone.
        if (i_num > 10)
        {
            m_word[1].gameObject.SetActive(true);
            m_word[0].transform.localPosition = Vector3.right * -96;
            m_word[3].transform.localPosition = Vector3.right * 96;
            m_word[1].transform.localPosition = new Vector3(-32, 0, 0);
            m_word[2].transform.localPosition = new Vector3(32, 0, 0);
        }
        else
        {
            m_word[1].gameObject.SetActive(false);
            m_word[0].transform.localPosition = Vector3.right * -68;
            m_word[3].transform.localPosition = Vector3.right * 68;
            m_word[2].transform.localPosition = Vector3.zero;
        }

        m_word[1].spriteName = numSprite[w1];
        // A tens digit of 1 uses numSprite[0], e.g. 15 draws numSprite[0] then numSprite[5].
        if (w1 == 1)
        {
            m_word[1].spriteName = numSprite[0];
        }
        m_word[2].spriteName = numSprite[w2];
        for (int i = 0; i < m_word.Length; i++)
        {
            m_word[i].MakePixelPerfect();
        }
    }

    /// <summary>
    /// The en set has three sprites: a fixed one at -51, then the digits. Stage 20 instead shows
    /// only m_word[1] with a fixed sprite at the centre. Unlike the tw layout, the tens digit is
    /// not remapped, so 15 draws numSprite[1] then numSprite[5]. At 10 or below one digit sits at
    /// 94, so 10 draws numSprite[0].
    /// </summary>
    private void SetStageWordEn(int i_num, int _w1, int _w2) {
        if(i_num == 20) {
            m_word[0].gameObject.SetActive(false);
            m_word[1].gameObject.SetActive(true);
            m_word[2].gameObject.SetActive(false);

            m_word[1].spriteName = "PICCmn09f";
            m_word[1].transform.localPosition = Vector3.zero;

            for (int i = 0; i < m_word.Length; i++) {
                m_word[i].MakePixelPerfect();
            }

            return;
        }
        
        m_word[0].gameObject.SetActive(true);
        m_word[0].spriteName = "PICCmn09b";

        m_word[2].gameObject.SetActive(true);

        if(i_num > 10) {
            m_word[1].gameObject.SetActive(true);
            m_word[0].transform.localPosition = Vector3.right * -51;
            m_word[1].transform.localPosition = new Vector3(70, 0, 0);
            m_word[2].transform.localPosition = new Vector3(117, 0, 0);
        } else {
            m_word[1].gameObject.SetActive(false);
            m_word[0].transform.localPosition = Vector3.right * -51;
            m_word[2].transform.localPosition = new Vector3(94, 0, 0);
        }

        m_word[1].spriteName = numSprite[_w1];
        m_word[2].spriteName = numSprite[_w2];

        for(int i = 0; i < m_word.Length; i++) {
            m_word[i].MakePixelPerfect();
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (!isDragged)
        {
        }
        // Marks the press as a drag so the release does not fire the click.
        isDragged = true;
    }

    void OnPress(bool pressed)
    {
        // Inactive buttons ignore presses completely, including the drag reset.
        if (!active)
            return;

        if (pressed)
        {
            isDragged = false;
        }
        else
        {
            if (isDragged)
                return;

            MasterAudio.PlaySoundAndForget("Click");
            if (d_OnItemClick != null)
                d_OnItemClick(stage);
        }
    }
}
