/*
 * Looks up UI text by string key in a table of English, Japanese and Simplified Chinese variants,
 * filled once by the static constructor. The active language comes from a value saved in
 * PlayerPrefs when the user picks one, otherwise from the device language, with English as the
 * fallback. Loc formats the chosen variant with any arguments given, and listeners registered
 * through AddActiveChangeListener run at once and again whenever SetLangByUser changes the
 * language.
 */
using UnityEngine;

public static class LangLocalizer
{
    /// <summary>
    /// One entry's text in each supported language; placeholders such as {0} are filled from Loc's
    /// arguments.
    /// </summary>
    private struct LangSet
    {
        public string English;
        public string Japanese;
        public string Chinese;
        public LangSet(string english, string japanese, string chinese)
        {
            English = english;
            Japanese = japanese;
            Chinese = chinese;
        }
    }

    /// <summary>
    /// Read by Loc on every call; it is public and writable, so assigning it directly switches text
    /// without saving the choice or notifying listeners.
    /// </summary>
    public static SystemLanguage CurrentLanguage;

	/// <summary>
	/// Raised only from SetLangByUser, after CurrentLanguage has been updated.
	/// </summary>
	private static event System.Action OnChangedLang;
	/// <summary>
	/// Keys use dotted prefixes naming the screen that shows them, such as "title." or
	/// "tournament.". A key can't repeat: Dictionary.Add throws on a duplicate, which would fail
	/// the type initializer and every later use of this class.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<string, LangSet> langMap = new System.Collections.Generic.Dictionary<string, LangSet>();
    private const string LangSettingByUserKey = "LangSettingByUser";

	static LangLocalizer()
	{
        
        // Resolved before the table is filled; GetLang reads PlayerPrefs.
        CurrentLanguage = GetLang();

        //	---- Common
        langMap.Add("common.title", new LangSet("Snowball.io", "Snowball.io", "雪球大作战"));
		langMap.Add("common.lifesaver", new LangSet("LifeSaver", "ライフセーバー", "救生圈"));
		langMap.Add("common.exp", new LangSet("Exp", "Exp", "Exp"));
		langMap.Add("common.rankdef", new LangSet("rank", "ランク", "段位"));
		// Entries with {0} need an argument; fetched without one, Loc returns the raw template,
		// here "{0} rank".
		langMap.Add("common.rank", new LangSet("{0} rank", "{0}ランク", "{0}段位"));
		langMap.Add("common.rank.bronze", new LangSet("bronze", "ブロンズ", "青铜"));
		langMap.Add("common.rank.silver", new LangSet("silver", "シルバー", "白银"));
		langMap.Add("common.rank.gold", new LangSet("gold", "ゴールド", "黄金"));
		langMap.Add("common.rank.diamond", new LangSet("diamond", "ダイヤモンド", "钻石"));
		langMap.Add("common.rank.expert", new LangSet("expert", "エキスパート", "大师"));
		langMap.Add("common.rank.master", new LangSet("master", "マスター", "宗师"));
		langMap.Add("common.rank.legend", new LangSet("legend", "レジェンド", "传说"));
		langMap.Add("common.rank.mythic", new LangSet("mythic", "ミシック", "史诗"));
		
        //	---- Title
        langMap.Add("title.getlifesaver", new LangSet("Free LifeSaver", "ライフセーバー プレゼント", "获取救生圈"));
		langMap.Add("title.nickname", new LangSet("nickname", "ニックネーム", "昵称"));
		langMap.Add("title.selectskin", new LangSet("Skin", "スキン", "皮肤"));
		langMap.Add("title.start", new LangSet("START", "スタート", "开始"));

		//	---- RankUpPopup
		langMap.Add("rankup.title", new LangSet("Rank Up!", "ランクアップ！", "段位升级！"));
		langMap.Add("rankup.ok", new LangSet("Great!", "OK", "继续"));

		//	---- SkinSelectPopup
		langMap.Add("skin.select", new LangSet("SELECT", "これにする", "选择"));
		langMap.Add("skin.logintomorrow", new LangSet("Play again tomorrow", "明日またきてね", "明天登录游戏"));
		langMap.Add("skin.logincontinue", new LangSet("Play {0} consecutive days", "{0}日間連続プレイする", "连续玩{0}天"));
		langMap.Add("skin.firstplace", new LangSet("Get the first place", "１位になる", "赢下一局"));
		langMap.Add("skin.firstplaceNtimes", new LangSet("Get the first place {0} times", "{0}回1位になる", "拿下{0}次第一"));
		langMap.Add("skin.killperonegame", new LangSet("Beat more than {0} players in one round", "１試合中に敵を{0}回倒す", "一局内拿下{0}次击杀"));
		langMap.Add("skin.killtotalN", new LangSet("Kill {0} players in total", "敵を合計{0}体倒す", "获得{0}次击杀"));
		langMap.Add("skin.runNm", new LangSet("Run {0} m", "{0}m走る", "跑{0}米"));
		langMap.Add("skin.snowballNtimesbigger", new LangSet("Make a snowball {0} times bigger than yourself", "自分より{0}倍大きい雪玉をつくる", "造一个比自己大{0}倍的雪球"));
		langMap.Add("skin.achieverank", new LangSet("Achieve {0} rank", "{0}ランクになる", "达到{0}段位"));
        //	{1}には上から１，２，３といったローマ数字が入る
		langMap.Add("skin.achieveranksub", new LangSet("Achieve {0} rank {1}", "{0}ランク{1}になる", "达到{0}段位{1}"));
		langMap.Add("skin.tournamentvictory", new LangSet("Win the tournament ", "トーナメントで優勝する", "锦标赛冠军"));
		langMap.Add("skin.findNinja", new LangSet("Find hidden ninja", "どこかに隠れた忍者を見つける", "找到隐藏在某处的忍者"));
		langMap.Add("skin.blowtotal", new LangSet("Blow off players {0}m in total", "合計{0}m敵を飛ばす", "总计弹飞敌人距离达到{0}m"));
		
		//	---- TournamentSelectPopup
		langMap.Add("tournament.canplay", new LangSet("Available", "参加受付中", "参加比赛"));
		langMap.Add("tournament.next", new LangSet("next", "next", "下一场"));
		langMap.Add("tournament.roundx", new LangSet("ROUND{0}", "ラウンド{0}", "回合{0}"));
		langMap.Add("tournament.quaterfinal", new LangSet("QUATERFINAL", "準々決勝", "1/4决赛"));
		langMap.Add("tournament.semifinal", new LangSet("SEMIFINAL", "準決勝", "半决赛"));
		langMap.Add("tournament.final", new LangSet("FINAL", "決勝戦", "决赛"));
		langMap.Add("tournament.prize", new LangSet("PRIZE", "賞品", "奖品"));
		langMap.Add("tournament.claim", new LangSet("Claim!", "ゲット！", "领取"));
		langMap.Add("tournament.start", new LangSet("START", "はじめる", "开始"));
		langMap.Add("tournament.challengeagain", new LangSet("Challenge Again!", "もういちど挑戦する！", "再次挑战"));
		langMap.Add("tournament.close", new LangSet("Close", "もどる", "返回"));

		//	---- VideoSettingPopup
		langMap.Add("setting.quality", new LangSet("Quality", "画質", "画质"));
		langMap.Add("setting.quality.high", new LangSet("High", "高", "高"));
		langMap.Add("setting.quality.low", new LangSet("Low", "低", "低"));

		//	----- MatchingMessageController
		langMap.Add("matching.title", new LangSet("Matching...", "Matching...", "匹配中..."));
		langMap.Add("matching.joined", new LangSet("{0} joined.", "{0}が参加", "{0}加入游戏"));

        // 	---- CountDownManager
		langMap.Add("countdown.ready", new LangSet("Ready?", "Ready?", "Ready?"));
		langMap.Add("countdown.go", new LangSet("Go!", "Go!", "Go!"));

		//	---- IngamePraisePopup
		langMap.Add("ingame.blowing", new LangSet("Blowing!", "ぶっとばし！", "弹飞！"));
		langMap.Add("ingame.killplayer", new LangSet("Defeated!", "キル！", "击杀！"));

		//	---- ResultManager
		langMap.Add("success.victory", new LangSet("Victory!", "Victory!", "Victory!"));
		langMap.Add("result.continue", new LangSet("Next Game", "つづける", "再来一局"));
		langMap.Add("result.freeroulette", new LangSet("Free Prize!", "プレゼントを受け取る", "获得奖励！"));

		//	---- ResultUI
		langMap.Add("result.killedby", new LangSet("killed by {0}", "{0}にやられた！", "被{0}击杀了"));
		langMap.Add("result.getlifesaver", new LangSet("Watch ads to get a LifeSaver", "お助けアイテムをゲット", "观看广告拿道具奖励"));

		//	---- RouletteDialog
		langMap.Add("roulette.startspin", new LangSet("Spin!", "まわす", "转一下"));
		langMap.Add("roulette.respin", new LangSet("Spin Again!", "もういちど！", "再转一下"));
		langMap.Add("roulette.nothanks", new LangSet("No Thanks", "もうやめる", "返回"));

		//	---- RatingPopup
		langMap.Add("rate.question", new LangSet("Like our game?", "気に入りましたか？", "是否喜欢我们的游戏"));
		langMap.Add("rate.pleaserate", new LangSet("Please rate us.", "よろしければ評価をお願いします！", "请给我们评分"));
		langMap.Add("rate.pleasetellus", new LangSet("Please tell us what you didn't like:", "気に入らなかった点を教えてください：", "请告诉我们不足之处"));

		langMap.Add("popup.skin.header", new LangSet("Skin unlocked", "新スキンをゲット！", "获得新皮肤！"));
		langMap.Add("popup.useskin.use", new LangSet("Use", "つかう", "使用"));
		langMap.Add("popup.useskin.close", new LangSet("Close", "とじる", "关闭"));
		langMap.Add("order.first", new LangSet("1st", "1位", "第1"));
		langMap.Add("order.second", new LangSet("2nd", "2位", "第2"));
		langMap.Add("order.third", new LangSet("3rd", "3位", "第3"));
		// Fallback for places past third: with argument "4", English gives "4th"; places 1 to 3
		// have their own keys above.
		langMap.Add("order.other", new LangSet("{0}th", "{0}位", "第{0}"));
		langMap.Add("setting.requirereboot", new LangSet("Restart the app to apply the configuration.", "再起動後に反映されます", "重启后更新界面语言"));
		langMap.Add("skin.buypremium", new LangSet("Buy Premium Membership", "プレミアムを購入", "开通尊贵会员"));

		//	スキンショップでプレミアム表示されているとき
		langMap.Add("vip.title", new LangSet("Premium Membership", "プレミアム メンバーシップ", "尊贵会员"));
		langMap.Add("vip.start", new LangSet("START", "はじめる", "开通"));
		langMap.Add("vip.no", new LangSet("Close", "とじる", "关闭"));
		langMap.Add("vip.skin", new LangSet("{0} awesome skins", "{0}つの特別なスキン", "{0}个特殊皮肤"));
		langMap.Add("vip.ads", new LangSet("Absolutely remove all ADS", "全ての広告を削除", "清除所有广告"));
		langMap.Add("vip.login", new LangSet("Get 1 LifeSaver everyday", "毎日１回ライフセーバーをプレゼント", "每天获得一个救生圈"));
		// The legal text is built from concatenated literals and has no placeholders, so it is
		// fetched without arguments.
		langMap.Add("vip.description", new LangSet(
											"This is an AUTO-RENEWABLE SUBSCRIPTION. Payment is charged to iTunes Account at confirmation. " +
											"Subscription is renewed unless turned off at least 24 hours before the period ends; " +
											"account will be renewal as well. You can turn it off in your account settings. Any unused portion of a free trial period, " +
											"if offered, will be forfeited when the user purchases a subscription to that publication, where applicable :",
											"これは自動更新契約です。支払いはあなたのiTunesアカウントへの確認時に請求されます。" +
											"期間が終了する前に少なくとも24時間オフにしない限り、契約は更新されます。あなたのアカウントも更新されます。" +
											"アカウント設定で無効にすることができます。無料の試用期間の未使用部分は、ユーザーが該当する場合は、その書籍の購読を購入すると失効します。",
											"本次购买为自动更新订阅，"+
											"确认后将从iTunes帐号支付。"+
											"本订阅将每周自动续费，如果您没有在续订日期前至少提前 24 小时取消，"+
											"订阅将自动更新至下周。退订时请在iTunes帐号设置中操作。"+
											"试用体验期的未使用部分将在完成正试订阅之后自动失效。"));
		// Takes the price as its one argument, e.g. "3 days free, then X per week" in English for
		// the argument X.
		langMap.Add("vip.price", new LangSet("3 days free, then {0} per week", "3日間無料、以降週に{0}", "免费体验3天，此后每周{0}"));

		//	---- 統計データ名前付け
		langMap.Add("statistics.playcount", new LangSet("Number of plays", "プレイ回数", "游戏次数"));
		langMap.Add("statistics.bestorder", new LangSet("Highest rank", "いままでで最高の順位", "最高排名"));
		langMap.Add("statistics.victory", new LangSet("Number of wins", "勝利した回数", "胜利次数"));
		langMap.Add("statistics.exp", new LangSet("Total EXP", "獲得EXP合計", "获得总经验值"));
		langMap.Add("statistics.totalkill", new LangSet("Total kills", "敵を倒した数", "总击杀数"));
		langMap.Add("statistics.killperone", new LangSet("Max kills in one game", "１試合で倒した最大数", "单局最大击杀数"));
		langMap.Add("statistics.maxballsize", new LangSet("Max size of a snowball", "最大雪玉スケール", "最大雪球"));
		langMap.Add("statistics.totalrunlength", new LangSet("Total distance you moved", "移動した距離の合計", "总移动距离"));
		langMap.Add("statistics.maxblowdistance", new LangSet("Max distance you launched an enemy", "最大ぶっ飛ばし距離", "最远弹飞对手距离"));
		langMap.Add("statistics.totalblowdistance", new LangSet("Total distance you launched an enemy", "ぶっ飛ばし距離合計", "总计弹飞距离"));
	}

	/// <summary>
	/// Calls the action once right away so it can apply the current language, then again after each
	/// SetLangByUser; the same action added twice runs twice per change.
	/// </summary>
	public static void AddActiveChangeListener(System.Action action)
	{
		OnChangedLang += action;
		action();
	}

	
	public static SystemLanguage GetLang()
    {
        // A saved choice wins over the device language; because HasKey is checked first, the
        // English default passed to GetInt is never used. The stored int is cast back unchecked,
        // so a saved value other than Japanese or ChineseSimplified still yields English text in
        // Loc.
        if (PlayerPrefs.HasKey(LangSettingByUserKey))
            return (SystemLanguage)PlayerPrefs.GetInt(LangSettingByUserKey, (int)SystemLanguage.English);

        // Only Japanese and Simplified Chinese devices keep their language; every other system
        // language, Traditional Chinese included, falls back to English.
        SystemLanguage lang = Application.systemLanguage;
        if (lang == SystemLanguage.Japanese || lang == SystemLanguage.ChineseSimplified)
            return lang;
        return SystemLanguage.English;
    }

    public static void SetLangByUser(SystemLanguage langSetting)
    {
        // Saved first and read back through GetLang, so CurrentLanguage matches what is stored
        // before listeners run and read it.
        PlayerPrefs.SetInt(LangSettingByUserKey, (int)langSetting);
        CurrentLanguage = GetLang();

        if (OnChangedLang != null) OnChangedLang();
    }

    /// <summary>
    /// True once the user has picked a language, even if the pick equals the device language.
    /// </summary>
    public static bool HasUserSetting()
    {
        return PlayerPrefs.HasKey(LangSettingByUserKey);
    }

	/// <summary>
	/// Unknown ids come back unchanged, e.g. Loc("foo") returns "foo", so a missing key shows its
	/// key text instead of failing.
	/// </summary>
	public static string Loc(string id, params string[] param)
	{
        // With arguments the template goes through string.Format: Loc("order.other", "4") gives
        // "4th" in English. Fewer arguments than the template's placeholders make string.Format
        // throw FormatException, e.g. one argument for "skin.achieveranksub".
        if (param.Length > 0)
		{
			if (!langMap.ContainsKey(id))
				return id;
			// Any language other than Japanese and ChineseSimplified reads the English text.
			switch (CurrentLanguage)
			{
				case SystemLanguage.Japanese: return string.Format(langMap[id].Japanese, param);
				case SystemLanguage.ChineseSimplified: return string.Format(langMap[id].Chinese, param);
				default: return string.Format(langMap[id].English, param);
			}
		}
		else
		{
			// Without arguments the text is returned as stored, braces included.
			if (!langMap.ContainsKey(id))
				return id;
			switch (CurrentLanguage)
			{
				case SystemLanguage.Japanese: return langMap[id].Japanese;
				case SystemLanguage.ChineseSimplified: return langMap[id].Chinese;
				default: return langMap[id].English;
			}
		}
	}
}
