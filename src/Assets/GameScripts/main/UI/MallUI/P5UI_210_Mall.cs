/*
 * Runs the shop screen: a category drop-down picks which exchange rates from the game server
 * become a list of MallItemData, and a fixed pool of eight MallItem buttons shows a moving window
 * of that list. Update watches the scroll panel's x position and shifts the window one entry at a
 * time, so any list length scrolls with only eight buttons. A click on a button routes by item
 * type to the store purchase, a currency exchange or an item buy, each behind a confirmation
 * dialog. The chosen from/to/pay/cost/lastButton fields are kept until the server callback reads
 * them to update the saved balances and the buttons.
 */
using System.Linq;

public class P5UI_210_Mall : UnityEngine.MonoBehaviour {
    public float buttonWidth = 250;
    public static P5UI_210_Mall Instance;
    /// <summary>
    /// Gem amounts granted per store pack; entry i pairs with skus[i], and the loops that build
    /// Stone entries assume both arrays hold exactly six items.
    /// </summary>
    private int[] amt = { 100, 600, 1200, 3300, 7200, 12750 };
    /// <summary>
    /// Store product ids sent to confirmBuy; OnTransactionCompleted maps the segment after the
    /// second '.' (for example "sg.gem.60" gives "60") back to the matching gem amount.
    /// </summary>
    private string[] skus = {"sg.gem.10", "sg.gem.60", "sg.gem.120", "sg.gem.300", "sg.gem.600", "sg.gem.850"};
    public UnityEngine.GameObject m_GoGemBuy;
    public UILabel m_coin_;
    public UILabel m_gem_;
    public UILabel m_cread_;
    public UIWidget myButton;
    public UnityEngine.GameObject bnakNoCoin;
    // 箭头
    public UnityEngine.GameObject m_LeftArrowButton;
    public UnityEngine.GameObject m_RightArrowButton;
    // 下拉式选单
    public UIPopupList m_OptionUI;
    /// <summary>
    /// Maps localized category captions back to item types; rebuilt by RefreshList whenever the
    /// language changes so the keys match what the drop-down shows.
    /// </summary>
    private System.Collections.Generic.Dictionary <string, MallItemType> m_OptionList;
    // 按钮
    public MallItem buttonTemplate;
    /// <summary>
    /// Always eight recycled buttons; slot i shows m_DataList[m_Start + i].
    /// </summary>
    private MallItem[] m_ItemList;
    // 开始显示由第几个按钮开始
    public int m_Start;
    // Panel,负责移动
    public UIPanel m_ScrollPanel;
    public UIScrollView m_ScrollView;
    // 现在置中位置是
    public int m_NowCenterIndex;

    // 数据 ---------------------------------
    private MallItemData[] m_DataList;

    /// <summary>
    /// Last category given to ResetDataList, so the parameterless overload can rebuild the same tab
    /// after a purchase.
    /// </summary>
    private MallItemType currentTab;

    /// <summary>
    /// Enlarges the tab button by 1.25 and lifts its depth while the mall is open; OnDisable undoes
    /// both, so the two must stay paired or the depth drifts.
    /// </summary>
    private void OnEnable() {
        NguiUtil.TweenSize(myButton, 1.25f, 8f, true);
        this.myButton.depth++;
    }

    private void OnDisable() {
        NguiUtil.TweenSize(myButton, 1f, 8f, true);
        this.myButton.depth--;
    }

    /// <summary>
    /// Last Awake wins the static Instance.
    /// </summary>
    private void Awake() {
        Instance = this;
        // Slot 0 reuses the scene template; the other seven are clones, giving the eight-slot pool
        // that flipRight's "+ 8" bound relies on.
        m_ItemList = new MallItem[8];
        m_ItemList[0] = buttonTemplate;
        // 用buttonTemplate产生剩下的器材
        for (int index = 1; index < 8; index++) {
            m_ItemList[index] = UnityEngine.Object.Instantiate(buttonTemplate);
            m_ItemList[index].transform.parent = buttonTemplate.transform.parent;
            m_ItemList[index].transform.localScale = buttonTemplate.transform.localScale;
            // Each clone sits buttonWidth further right, e.g. slot 3 at template x + 750 with the
            // default 250; the flip methods shift by a fixed 250, which equals one slot only at
            // that default.
            m_ItemList[index].transform.localPosition = buttonTemplate.transform.localPosition +
                                                        UnityEngine.Vector3.right * buttonWidth * index;
        }

        // 箭头
        UIEventListener.Get(m_LeftArrowButton).onClick = OnLeftArrowClick;
        UIEventListener.Get(m_RightArrowButton).onClick = OnRightArrowClick;
        // Must exist before RefreshList, which clears and fills it.
        m_OptionList = new System.Collections.Generic.Dictionary <string, MallItemType>();
        RefreshList();
        // Language changes rebuild the captions; OnDestroy removes this handler so the settings
        // object does not call into a destroyed component.
        SystemSettings.SettingData.instance.onLanguageUpdate += RefreshList;
    }

    private void OnDestroy() {
        SystemSettings.SettingData.instance.onLanguageUpdate -= RefreshList;
    }

    /// <summary>
    /// Rebuilds the drop-down from scratch; Dictionary.Add throws if two categories translate to
    /// the same text, so every caption must be distinct in each language.
    /// </summary>
    private void RefreshList() {
        // 整理分类
        m_OptionUI.Clear();
        m_OptionList.Clear();
        m_OptionList.Add(TextLocalization.Language.text("21010"), MallItemType.ALL);
        m_OptionList.Add(TextLocalization.Language.text("cheatItem"), MallItemType.CheatItem);
        m_OptionList.Add(TextLocalization.Language.text("FaceImage"), MallItemType.FaceImage);
        m_OptionList.Add(TextLocalization.Language.text("21004"), MallItemType.Coin);
        m_OptionList.Add(TextLocalization.Language.text("credit"), MallItemType.Credit); 
        m_OptionList.Add(TextLocalization.Language.text("21003"), MallItemType.Stone);
        m_OptionList.Add(TextLocalization.Language.text("21005"), MallItemType.Desk);
        m_OptionList.Add(TextLocalization.Language.text("21006"), MallItemType.Flower);
        m_OptionList.Add(TextLocalization.Language.text("21008"), MallItemType.ExpUP);
        m_OptionList.Add(TextLocalization.Language.text("21009"), MallItemType.GoldUp);
        // Items are added in dictionary enumeration order, which matches the order of the Add
        // calls above because the dictionary has just been cleared.
        foreach (var option in m_OptionList)
            m_OptionUI.AddItem(option.Key);
        // 预设
        m_OptionUI.value = TextLocalization.Language.text("21010");
    }

    /// <summary>
    /// Shared, mutable item-id lists; ResetDataList uses them as membership filters over the
    /// server's exchange rates, so an id missing here never appears in its tab.
    /// </summary>
    public static System.Collections.Generic.List <string> wallpaper = new System.Collections.Generic.List <string>
        {"PICITD01", "PICITD02", "PICITD03", "PICITD04", "PICITD05", "PICITD06", "PICITD07", "PICITD08", "PICITD09",
                "PICITD10"
        };

    /// <summary>
    /// Rates whose target is in this list are shown under the Flower category.
    /// </summary>
    public static System.Collections.Generic.List <string> tileback = new System.Collections.Generic.List <string>
        {"PICITP01", "PICITP02", "PICITP03", "PICITP04", "PICITP05", "PICITP06", "PICITP07", "PICITP08", "PICITP09",
                "PICITP10",
                "PICITP11", "PICITP12", "PICITP13", "PICITP14", "PICITP15", "PICITP16", "PICITP17", "PICITP18",
                "PICITP19",
                "PICITP20"
        };

    // 金币上升道具
    public static System.Collections.Generic.List <string> coinUp = new System.Collections.Generic.List <string>
        {
            "ITC00",
            "ITC01",
            "ITC02",
            "ITC03",
            "ITC04",
            "ITC05",
            "ITC06",
            "ITC07",
            "ITC08"
        };

    // 经验值上升道具
    public static System.Collections.Generic.List <string> xpUp = new System.Collections.Generic.List <string>
        {
            "ITE00",
            "ITE01",
            "ITE02",
            "ITE03",
            "ITE04",
            "ITE05",
            "ITE06",
            "ITE07",
            "ITE08"
        };

    // 作弊道具
    public static System.Collections.Generic.List <string> cheat = new System.Collections.Generic.List <string>
        {
            "SPY001",
            "SPY002",
            "SPY003",
            "SPY004",
            "SPY005",
            "SPY006",
            "DR001",
            "DR002",
            "DR003",
            "DR004",
            "DR005",
            "SP001",
            "SP002",
            "SP003",
            "SP004",
            "SP005"
        };

    /// <summary>
    /// Order matters to OnItemClicked, where FaceImageNN plays the voice of soundID[NN - 1].
    /// </summary>
    public static System.Collections.Generic.List <string> faceimage = new System.Collections.Generic.List <string>
        {
            "FaceImage01",
            "FaceImage02",
            "FaceImage03",
            "FaceImage04",
            "FaceImage05",
            "FaceImage06",
            "FaceImage07",
            "FaceImage08",
            "FaceImage09",
            "FaceImage10",
            "FaceImage11",
            "FaceImage12",
            "FaceImage13",
            "FaceImage14"
        };

    /// <summary>
    /// The panel rests between -1000 and -700; dragging past either edge swaps one data entry in
    /// and moves the panel back by one slot so the view looks continuous.
    /// </summary>
    private void Update() {
        // 左移
        if (m_ScrollPanel.transform.localPosition.x < -1000) {
            // E.g. at x = -1010 flipRight moves the panel to -760, inside the band, so it does not
            // flip again on the next frame.
            flipRight();
        }
        // 右移
        else if (m_ScrollPanel.transform.localPosition.x > -700 && m_Start > 0) {
            // Only when not already showing the first entry; e.g. -690 becomes -940 after
            // flipLeft.
            flipLeft();
        }

        // Mirrors the HUD balances every frame, so purchases appear here without separate refresh
        // calls.
        m_coin_.text = MjHUD.instance.m_CoinValue.text;
        m_gem_.text = MjHUD.instance.m_StoneValue.text;
        m_cread_.text = MjHUD.instance.creditLabel.text;
    }
    
    /// <summary>
    /// Guard stops at m_Start = length - 8: with 10 entries m_Start goes 0, 1, 2 and then stops,
    /// showing entries 2 to 9; lists of eight or fewer never flip.
    /// </summary>
    private void flipRight() {
        // 最后一个按钮代表的的资料如果超过阵列长度就不动。
        if (m_Start + 8 >= m_DataList.Length) return;
        // 把开始指标前移一个
        m_Start++;
        // Data moves before the panel so the buttons already hold the new entries when they slide
        // into place.
        ResetItemList();
        // Moving the panel right and the clip offset left by the same 250 keeps the visible area
        // fixed on screen while the content shifts one slot.
        m_ScrollPanel.transform.localPosition += new UnityEngine.Vector3(250, 0, 0);
        // 内容也调整
        m_ScrollPanel.clipOffset -= new UnityEngine.Vector2(250, 0f);
    }

    /// <summary>
    /// Has no bound of its own; Update calls it only while m_Start &gt; 0.
    /// </summary>
    private void flipLeft() {
        // 把开始指標后移一个
        m_Start--;
        ResetItemList();
        m_ScrollPanel.transform.localPosition -= new UnityEngine.Vector3(250, 0, 0);
        // 內容也调整
        m_ScrollPanel.clipOffset += new UnityEngine.Vector2(250, 0f);
    }

    /// <summary>
    /// Refills all eight slots from the current m_Start; also used after a tab change or a list
    /// rebuild.
    /// </summary>
    private void ResetItemList() {
        for (int i = 0; i < m_ItemList.Length; i++) {
            // 通过开始指标，算出资料阵列的index
            int dataIndex = m_Start + i;
            if (dataIndex < m_DataList.Length) {
                MallItemData data = m_DataList[dataIndex];
                m_ItemList[i].Setup(data);
            }
            else {
                // Slots past the end of a short list are hidden instead of showing stale data.
                m_ItemList[i].SetActive(false);
            }
        }
    }

    // 以下是按钮按下后的反应

    public void OnItemClicked(MallItem button) {
        // Every later step reads the fields set here, so a second click before the server answers
        // replaces the pending purchase.
        lastButton = button;

        MallItemData tmp = button.data;
        // Gem packs skip the dialog and go straight to the store with exchange.to, which for Stone
        // entries holds the sku.
        if (tmp.m_ItemType == MallItemType.Stone) {
            confirmBuy(tmp.exchange.to);
            return;
        }
        // Face images are priced in the currency named by exchange.from and bought as items
        // through OnItemDialogue.
        if (tmp.m_ItemType == MallItemType.FaceImage)
        {
            from = tmp.exchange.from;
            to = tmp.exchange.to;
            pay = tmp.exchange.pay;
            this.cost = new ItemCost(GoUtil.ParseEnum<InGameCurrency>(from), pay);
            ConfirmationWindow.Create(TextLocalization.Language.text(tmp.exchange.to) + " " + TextLocalization.Language.text("confirmBuy"), this.cost, this.OnItemDialogue);
        }
        else {
            // Coin and credit entries are always priced in gems and go through the currency
            // exchange in OnBuyDialogue instead of the item buy.
            if (tmp.m_ItemType == MallItemType.Coin) {
                from = tmp.exchange.from;
                to = tmp.exchange.to;
                pay = tmp.exchange.pay;
                ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), new ItemCost(InGameCurrency.gem, pay), this.OnBuyDialogue);
            }
            else if (tmp.m_ItemType == MallItemType.Credit) {
                from = tmp.exchange.from;
                to = tmp.exchange.to;
                pay = tmp.exchange.pay;
                ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"),
                    new ItemCost(InGameCurrency.gem, pay), this.OnBuyDialogue);
            }
            else {
                // Remaining types (cheat items, wallpaper, tile backs, boosts) are item buys
                // priced in the currency parsed from exchange.from.
                from = tmp.exchange.from;
                to = tmp.exchange.to;
                pay = tmp.exchange.pay;
                this.cost = new ItemCost(GoUtil.ParseEnum<InGameCurrency>(from), pay);
                // Cheat items prepend their description, looked up under the target id plus "Des".
                if (tmp.m_ItemType == MallItemType.CheatItem)
                {
                    ConfirmationWindow.Create(TextLocalization.Language.text(tmp.exchange.to + "Des") + "\n" + TextLocalization.Language.text("confirmBuy"), this.cost, this.OnItemDialogue);
                }
                else {
                    ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), this.cost, this.OnItemDialogue);
                }
            }
        }
        // For face images the character's voice plays on click, before the dialog is answered;
        // FaceImageNN maps to soundID[NN - 1], e.g. FaceImage05 plays soundID[4] + "11".
        int team = 0;
        string ecsound = "No Play";
        if (tmp.exchange.to == "FaceImage01"){
            team = 0;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage02"){
            team = 1;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage03"){
            team = 2;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage04"){
            team = 3;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage05"){
            team = 4;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage06"){
            team = 5;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage07"){
            team = 6;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage08"){
            team = 7;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage09"){
            team = 8;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage10"){
            team = 9;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage11"){
            team = 10;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage12"){
            team = 11;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage13"){
            team = 12;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");
        } else if (tmp.exchange.to  == "FaceImage14"){
            team = 13;
            ecsound = MjGameControl.soundID[team] + "11";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(MjGameControl.soundID[team] +"11");

        }
    }

    /// <summary>
    /// Runs only when the player confirms; the loading overlay stays until OnExchangeCompleted
    /// hides it.
    /// </summary>
    private void OnBuyDialogue(bool result) {
        if (result) {
            Loading.Show();
            ZallaDexLogin.GameServer.currencyExchange(from, to, pay, OnExchangeCompleted);
        }
    }

    /// <summary>
    /// On confirm, plays the win line of the face whose sprite name matches the target, then buys
    /// one unit of the item; OnItemBought handles the reply.
    /// </summary>
    private void OnItemDialogue(bool result) {
        if (result) {
            // The face's index in faceSprites selects its entry in soundID.
            if (to.IndexOf("FaceImage") > -1) {
                for (int i = 0; i < MjNameTag.faceSprites.Length; i++) {
                    if (MjNameTag.faceSprites[i] == to) {
                        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[i]);
                    }
                }
            }
            Loading.Show();
            ZallaDexLogin.GameServer.itemQuery(new ZallaDexLogin.ItemQuery(ZallaDexLogin.ItemAction.buy, to, 1), OnItemBought);
        }
    }

    /// <summary>
    /// Static so the purchase flow can report without a mall instance; a null error means success,
    /// and an id such as "sg.gem.300" is reduced to "300" and grants 3300 gems.
    /// </summary>
    public static void OnTransactionCompleted(string error, string message) {
        if (error == null) {
            bool done = false;
            var st = message.Split('.');
            if (st.Length > 2)
                message = st[2];
            if (message == "10") { done = true; MjSave.earnCurrency(InGameCurrency.gem, 100); }
            else if (message == "60") { done = true; MjSave.earnCurrency(InGameCurrency.gem, 600); }
            else if (message == "120") { done = true; MjSave.earnCurrency(InGameCurrency.gem, 1200); }
            else if (message == "300") { done = true; MjSave.earnCurrency(InGameCurrency.gem, 3300); }
            else if (message == "600") { done = true; MjSave.earnCurrency(InGameCurrency.gem, 7200); }
            else if (message == "850") { done = true; MjSave.earnCurrency(InGameCurrency.gem, 12750); }
            // Unknown ids grant nothing and show no notice; on a grant the trophies are checked,
            // since the balance changed.
            if (done) {
                TextEffect.Notice("Gem Purchased");
                ZallaDexLogin.GameServer.achieveQuery(OnAchieveUpdated);
            }
        }
    }

    /// <summary>
    /// Deducts pay in coins when from is "coin" and in gems otherwise, then credits the amount the
    /// server returned; a message that does not parse credits 0.
    /// </summary>
    private void OnExchangeCompleted(string error, string message) {
        Loading.Hide();
        if (error == null) {
            MjSave.pay(new ItemCost((from == "coin") ? InGameCurrency.coin : InGameCurrency.gem, pay));
            if (to == "coin") {
                double val;
                double.TryParse(message, out val);
                MjSave.earnCurrency(InGameCurrency.coin, val);
                TextEffect.Notice(TextLocalization.Language.text("getCoin") + StringFunction.MjCoinString(val));
            } else if (to == "credit") {
                int val;
                int.TryParse(message, out val);
                MjSave.earnCurrency(InGameCurrency.credit, val);
                TextEffect.Notice(TextLocalization.Language.text("getCredit") + val.ToString());
            }
        }
        else {
            // Any server error opens the gem purchase panel.
            m_GoGemBuy.SetActive(true);
        }
    }

    /// <summary>
    /// Charges the cost fixed at click time, then refreshes the list only as far as the bought type
    /// needs.
    /// </summary>
    private void OnItemBought(string error, string message) {
        Loading.Hide();
        if (error == null) {
            MjSave.pay(cost);
            if (lastButton.data.m_ItemType != MallItemType.CheatItem)
                TextEffect.Notice(TextLocalization.Language.text(new[] {"getItem", to}));

            // The boost tabs depend on MjSave's current xpUp/coinUp, so after buying a boost the
            // items are fetched again and the list is rebuilt and scrolled back to its start.
            if (lastButton.data.m_ItemType == MallItemType.GoldUp ||
                lastButton.data.m_ItemType == MallItemType.ExpUP) {
                MjSave.instance.FetchItem();
                ResetDataList();
                m_Start = 0;
                ResetItemList();
                // Same resting position and clip offset as after a tab change; the two values must
                // stay opposite so the content lines up with the clip area.
                m_ScrollPanel.transform.localPosition = new UnityEngine.Vector3(-410, 0, 0);
                m_ScrollPanel.clipOffset = new UnityEngine.Vector2(410, 0);
            }
            else {
                // Other types keep their place; only the clicked button is redrawn.
                lastButton.Setup(lastButton.data);
            }

            // Coin spending can complete trophies, so they are checked.
            if (cost.currency == InGameCurrency.coin)
                ZallaDexLogin.GameServer.achieveQuery(OnAchieveUpdated);
        }
        else {
            m_GoGemBuy.SetActive(true);
        }
    }

    /// <summary>
    /// Starts one claim per trophy that is achieved but not yet collected; each reply is shown by
    /// OnTrophyCollected.
    /// </summary>
    private static void OnAchieveUpdated(string error, string message) {
        for (int i = 0; i < ZallaDexLogin.GameServer.Trophy.Length; i++) {
            if (ZallaDexLogin.GameServer.Trophy[i].achieved && !ZallaDexLogin.GameServer.Trophy[i].collected) {
                ZallaDexLogin.GameServer.trophyQuery(ZallaDexLogin.GameServer.Trophy[i].TrophyName,
                    OnTrophyCollected);
            }
        }
    }

    /// <summary>
    /// Failed claims are dropped without a notice; on success the message is shown as the item
    /// name.
    /// </summary>
    private static void OnTrophyCollected(string error, string message) {
        if (error != null)
            return;
        TextEffect.Notice(TextLocalization.Language.text(new[] {"getItem", message}));
    }

    /// <summary>
    /// Both arrows scroll through the UIScrollView; the flips then happen in Update once the panel
    /// crosses its band.
    /// </summary>
    private void OnLeftArrowClick(UnityEngine.GameObject i_Go) {
        m_ScrollView.Scroll(-1);
    }

    private void OnRightArrowClick(UnityEngine.GameObject i_Go) {
        m_ScrollView.Scroll(1);
    }

    // 当下拉式选单的选项被点到时引发
    public void OnOptionSelect() {
        // Localized lists store the key, so it is translated back to the caption used as the
        // dictionary key; an unknown caption throws KeyNotFoundException.
        if (UIPopupList.current != null) {
            string itemName = UIPopupList.current.isLocalized
                ? Localization.Get(UIPopupList.current.value)
                : UIPopupList.current.value;

            MallItemType Type = m_OptionList[itemName];
            ResetDataList(Type);
            m_Start = 0;
            ResetItemList();
            // Resets to the start of the new list before the small scroll nudge.
            m_ScrollPanel.transform.localPosition = new UnityEngine.Vector3(-410, 0, 0);
            m_ScrollPanel.clipOffset = new UnityEngine.Vector2(410, 0);
            m_ScrollView.Scroll(-1);
        }
    }

    private void ResetDataList() {
        ResetDataList(currentTab);
    }

    /// <summary>
    /// Replaces m_DataList with entries for i_Type and records it in currentTab; callers must reset
    /// m_Start and call ResetItemList afterwards, as OnOptionSelect and OnItemBought do.
    /// </summary>
    private void ResetDataList(MallItemType i_Type) {
        currentTab = i_Type;

        // 把所有的东西显示
        if (i_Type == MallItemType.ALL) {
            // ALL concatenates categories in a fixed display order: faces, cheats, gem-to-coin,
            // gem-to-credit, the six gem packs, then wallpapers, tile backs and boosts in server
            // order.
            var buff = new System.Collections.Generic.List <MallItemData>();
            foreach (var ex in ZallaDexLogin.GameServer.ExchangeRate.Where(x => faceimage.Contains(x.to))) {
                buff.Add(new MallItemData(MallItemType.FaceImage, ex));
            }
            foreach (var ex in ZallaDexLogin.GameServer.ExchangeRate.Where(x => cheat.Contains(x.to))) {
                buff.Add(new MallItemData(MallItemType.CheatItem, ex));
            }
            foreach (var ex in ZallaDexLogin.GameServer.ExchangeRate.Where(x => x.to == "coin" && x.from == "gem")) {
                buff.Add(new MallItemData(MallItemType.Coin, ex));
            }
            foreach (var ex in ZallaDexLogin.GameServer.ExchangeRate.Where(x => x.to == "credit" && x.from == "gem")) {
                buff.Add(new MallItemData(MallItemType.Credit, ex));
            }
            // Gem packs come from the local sku/amount arrays, not from the server rates.
            for (byte i = 0; i < 6; i++) {
                buff.Add(new MallItemData(MallItemType.Stone, new ZallaDexLogin.ExchangeRate { to = skus[i], receive = amt[i] }));
            }
            // One pass over the rates sorts wallpapers and tile backs first; any other rate is
            // then tested against both boost rules.
            foreach (var ex in ZallaDexLogin.GameServer.ExchangeRate) {
                if (wallpaper.Contains(ex.to)) {
                    buff.Add(new MallItemData(MallItemType.Desk, ex));
                }
                else if (tileback.Contains(ex.to)) {
                    buff.Add(new MallItemData(MallItemType.Flower, ex));
                }
                else {
                    // If the save already names a current boost, only that exact item is offered;
                    // otherwise every id in the static list qualifies.
                    if (MjSave.instance.xpUp != null) {
                        if (MjSave.instance.xpUp == ex.to) {
                            buff.Add(new MallItemData(MallItemType.ExpUP, ex));
                        }
                    }
                    else {
                        if (xpUp.Contains(ex.to)) {
                            buff.Add(new MallItemData(MallItemType.ExpUP, ex));
                        }
                    }
                    if (MjSave.instance.coinUp != null) {
                        if (MjSave.instance.coinUp == ex.to) {
                            buff.Add(new MallItemData(MallItemType.GoldUp, ex));
                        }
                    }
                    else {
                        if (coinUp.Contains(ex.to)) {
                            buff.Add(new MallItemData(MallItemType.GoldUp, ex));
                        }
                    }
                }
            }

            // An empty result leaves all eight slots hidden after ResetItemList.
            m_DataList = buff.ToArray();
        }
        else if (i_Type == MallItemType.FaceImage) {
            m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                .Where(x => faceimage.Contains(x.to))
                .Select(y => new MallItemData(i_Type, y))
                .ToArray();
        }
        else if (i_Type == MallItemType.CheatItem) {
            m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                .Where(x => cheat.Contains(x.to))
                .Select(y => new MallItemData(i_Type, y))
                .ToArray();
        }
        else if (i_Type == MallItemType.Coin) {
            m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                .Where(x => x.to == "coin" && x.from == "gem")
                .Select(y => new MallItemData(i_Type, y))
                .ToArray();
        }
        else if (i_Type == MallItemType.Credit) {
            m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                .Where(x => x.to == "credit" && x.from == "gem")
                .Select(y => new MallItemData(i_Type, y))
                .ToArray();
        }
        // 石头
        else if (i_Type == MallItemType.Stone) {
            // Always six entries built from skus and amt.
            m_DataList = new MallItemData[6];
            for (byte i = 0; i < 6; i++) {
                m_DataList[i] = new MallItemData(i_Type, new ZallaDexLogin.ExchangeRate { to = skus[i], receive = amt[i] });
            }
        }
        // 场地
        else if (i_Type == MallItemType.Desk) {
            m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                .Where(x => wallpaper.Contains(x.to))
                .Select(y => new MallItemData(i_Type, y))
                .ToArray();
        }
        // 牌背
        else if (i_Type == MallItemType.Flower) {
            m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                .Where(x => tileback.Contains(x.to))
                .Select(y => new MallItemData(i_Type, y))
                .ToArray();
        }
        // EXP UP
        else if (i_Type == MallItemType.ExpUP) {
            // Same rule as in ALL: the saved boost id, when set, narrows the tab to that one item.
            if (MjSave.instance.xpUp != null) {
                m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                    .Where(x => x.to == MjSave.instance.xpUp)
                    .Select(y => new MallItemData(i_Type, y))
                    .ToArray();
            }
            else {
                m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                    .Where(x => xpUp.Contains(x.to))
                    .Select(y => new MallItemData(i_Type, y))
                    .ToArray();
            }
        }
        // Coin up
        else if (i_Type == MallItemType.GoldUp) {
            if (MjSave.instance.coinUp != null) {
                m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                    .Where(x => x.to == MjSave.instance.coinUp)
                    .Select(y => new MallItemData(i_Type, y))
                    .ToArray();
            }
            else {
                m_DataList = ZallaDexLogin.GameServer.ExchangeRate
                    .Where(x => coinUp.Contains(x.to))
                    .Select(y => new MallItemData(i_Type, y))
                    .ToArray();
            }
        }
    }

    /// <summary>
    /// from, to and pay hold the pending exchange chosen in OnItemClicked, read later by the dialog
    /// and server callbacks.
    /// </summary>
    private string from;

    private string to;

    private double pay;

    /// <summary>
    /// Set only for item buys; OnItemBought charges it and checks its currency.
    /// </summary>
    private ItemCost cost;

    /// <summary>
    /// Button whose purchase is pending; OnItemBought redraws it or reads its type.
    /// </summary>
    private MallItem lastButton;

    /// <summary>
    /// Hands the sku to the in-app purchase controller; the gems are granted later through
    /// OnTransactionCompleted.
    /// </summary>
    public void confirmBuy(string sku) {
        TextEffect.Notice("Preparing to Purchase");
        ZalladexIAP.IapController.instance.buy(sku);
    }
}
