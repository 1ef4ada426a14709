using System.Collections.Generic;
using UnityEngine;

namespace HyperCasual.Consent
{
    /// <summary>
    /// 同意を求めるべきリージョンを持つ
    /// </summary>
    public static class SensitiveResion
    {
        //2019年１月GDPRの対象となるアイスランド, リヒテンシュタイン, ノルウェーを追記(2018年7月23日EU理事会が決定して、2018年9月28EU批准開始)
        //https://biz.teamspirit.co.jp/blog/%E3%80%90%E3%82%88%E3%81%8F%E3%81%82%E3%82%8B%E8%B3%AA%E5%95%8F%E3%80%91%E3%80%8CGDPR%E3%81%AE%E5%AF%BE%E8%B1%A1%E5%9B%BD%E3%80%8D%E3%81%A8%E3%80%8C%E5%8D%81%E4%BA%8C%E3%80%8D%E3%81%AE/
        private static readonly HashSet<string> SensitiveRegions = new HashSet<string>()
        {
            "AT",//オーストリア
            "BE",//ベルギー
            "BG",//ブルガリア
            "HR",//クロアチア
            "CY",//キプロス
            "CZ",//チェコ共和国
            "DK",//デンマーク
            "EE",//エストニア
            "FI",//フィンランド
            "FR",//フランス
            "DE",//ドイツ
            "GR",//ギリシャ
            "HU",//ハンガリー
            "IE",//アイルランド
            "IT",//イタリア
            "LV",//ラトビア
            "LT",//リトアニア
            "LU",//ルクセンブルグ
            "MT",//マルタ
            "NL",//オランダ
            "PL",//ポーランド
            "PT",//ポルトガル
            "RO",//ルーマニア
            "SK",//スロバキア
            "SI",//スロベニア
            "ES",//スペイン
            "SE",//スウェーデン
            "GB",//イギリス
            "GF",
            "GP",
            "MQ",
            "ME",
            "YT",
            "RE",
            //フランス直轄領
            "MF",
            "GI",//ジブラルタル
            "AX",//オーランド諸島
            "PM",
            "GL",
            "BL",
            "SX",
            "AW",
            "CW",
            "WF",
            "PF",
            "NC",
            "TF",
            "AI",
            "BM",
            "IO",
            "VG",
            "KY",
            "FK",
            "MS",
            "PN",
            "SH",
            "GS",
            "TC",
            //イギリス海外領
            "AD",//アンドラ公国
            "LI",//リヒテンシュタイン公国
            "MC",//モナコ公国
            "SM",//サンマリノ国
            "VA",//バチカン市国
            "JE",//王室属領ジャージー島
            "GG",//王室属領ガンジー島
            "GI",//イギリス海外領ジブラルタル
            "NO",//ノルウェー
            "IS",//アイスランド
            //スイス連邦
            "CH"//スイス連邦
        };

        /// <summary>
        /// 同意を求めるべきリージョンに滞在しているか
        /// </summary>
        public static bool IsInSensitiveRegion()
        {
            // The lookup is an exact, case-sensitive match, so the region string must be an
            // upper-case two-letter code to match; any other value counts as not sensitive.
            string region = PreciseLocale.GetRegion();
            return SensitiveRegions.Contains(region);
        }
    }
}
