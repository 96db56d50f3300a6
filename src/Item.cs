/*
 * Builds fixed, read-only catalogues of three kinds of item (costume pieces, relics and levelled
 * relics) and links saved per-player state to copies of catalogue entries. Each nested kind fills
 * its static `all` list in a static constructor, and the runtime guarantees that runs before `all`
 * is first read. Each kind also has a serializable `S` that holds only keys and counters. `S.Init`
 * finds the matching catalogue entry, shallow-copies it into `ins`, and points the copy's `s` back
 * at the saved object, so the catalogue entry itself is never changed. For levelled relics,
 * `ApplyLv` turns the saved level into value, price and description text; it runs from `Init` and
 * after each purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Sirenix.OdinInspector;

/// <summary>
/// Base for every catalogue entry. It holds display data (icon, title, desc) and the price and
/// value numbers that subclasses fill in their own ways. `Clone` makes the per-player copies that
/// the nested `S.Init` methods hand out.
/// </summary>
public class Item : ICloneable
{
    public Sprite icon;
    public string title;
    public string desc;
    public Money.Type moneyType;
    public ValType valType;
    /// <summary>
    /// Price. Costume sets it from the constructor's cost argument. RelicAdv recomputes it in
    /// ApplyLv as 10 × (level + 1). Relic leaves it at 0.
    /// </summary>
    public float money;
    /// <summary>
    /// Costume stores its stat multiplier here (0.1 means +10%). RelicAdv overwrites it with
    /// statMulti × level in ApplyLv.
    /// </summary>
    public float val;
    protected float moneyI;
    protected float priceMuti;
    protected float valI;
    protected float valFactor;
    /// <summary>
    /// Set only by RelicAdv.ApplyLv to the value the next level would give. It fills the
    /// "[c1]"/"[vp1]" placeholders.
    /// </summary>
    protected float nextVal;

    public object Clone()
    {
        // Shallow copy: value fields are duplicated, but reference fields (icon, strings, and a
        // subclass's `s`) still point at the original's objects. That sharing is why every
        // `S.Init` reassigns `ins.s` right after cloning; otherwise the copy would keep the
        // catalogue entry's own `S`.
        return this.MemberwiseClone();
    }
    
    /// <summary>
    /// A wearable piece identified by the pair (s.setId, s.type). setId restarts at "0" for each
    /// Type, so setId alone is not unique. Lookups in S.Init must match both parts.
    /// </summary>
    public class Costume : Item
    {
        /// <summary>
        /// In catalogue entries this is the fresh S built by the constructor. In copies returned
        /// from S.Init it is the player's saved S, so changing isEquiped on either side is seen by
        /// both.
        /// </summary>
        public S s;
        public Stat.Type statType;
        public string mesh;
        public string tex;
        /// <summary>
        /// Filled once by the static constructor with 127 entries: 25 Head, 25 Upper, 25 Lower, 26
        /// Bag and 26 Pet.
        /// </summary>
        public static List<Costume> all;

        /// <summary>
        /// JLang.Get receives the Korean and English text. desc is composed from the stat name and
        /// the multiplier × 100. For example, Pow with 0.2 gives "Pow 20" followed by the localized
        /// percent suffix.
        /// </summary>
        public Costume(string setId, Type _type, Money.Type _moneyType, float _cost, Stat.Type _statType, float _statMulti, string titleKo, string titleEn, string _mesh, string _tex)
        {
            s = new S();
            s.isEquiped = false;
            s.setId = setId;
            s.type = _type;
            statType = _statType;
            moneyType = _moneyType;
            title = JLang.Get(titleKo, titleEn);
            desc = _statType.ToString() + " " + (_statMulti * 100).ToString() + JLang.Get("% 증가", "% +");
            money = _cost;
            val = _statMulti;
            mesh = _mesh;
            tex = _tex;

            // Outside play mode, no sprite is loaded and icon stays null. The catalogue can
            // therefore be built in the editor without touching Resources.
            if (Application.isPlaying)
            {
                // The icon name comes from setId + 1, zero-padded. Head "9" becomes
                // "IconsCostume/man_head_010"; a Bag uses two digits, so Bag "9" becomes
                // "backpack_10". int.Parse throws FormatException if setId is not a whole number.
                switch (s.type)
                {
                    case Type.Head: icon = Resources.Load<Sprite>("IconsCostume/" + "man_head_" + (int.Parse(s.setId) + 1).ToString("000")); break;
                    case Type.Upper: icon = Resources.Load<Sprite>("IconsCostume/" + "man_body_" + (int.Parse(s.setId) + 1).ToString("000")); break;
                    case Type.Lower: icon = Resources.Load<Sprite>("IconsCostume/" + "man_pants_" + (int.Parse(s.setId) + 1).ToString("000")); break;
                    case Type.Bag: icon = Resources.Load<Sprite>("IconsCostume/" + "backpack_" + (int.Parse(s.setId) + 1).ToString("00")); break;
                    case Type.Pet: icon = Resources.Load<Sprite>("IconsCostume/" + "pet_" + (int.Parse(s.setId) + 1).ToString("000")); break;
                }
            }
            
        }
        
        /// <summary>
        /// Every entry here costs Ruby and raises Pow. Price and multiplier climb in tiers: 100 →
        /// 0.1, 200 → 0.2, 300 → 0.3, 400 → 0.4, 500 → 0.5. The exceptions are the first Head,
        /// Upper and Lower entries, which cost 100 but have multiplier 0.
        /// </summary>
        static Costume()
        {
            List<Costume> cs = new List<Costume>();
            cs.Add(new Costume("0", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0F, "보라보라맨 머리", "Purple man head", "ManH01", "ManH01_00"));
            cs.Add(new Costume("1", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "촛불맨 머리", "Candle man head", "ManH02", "ManH02_00"));
            cs.Add(new Costume("2", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "드레드 스타일", "Dread style", "ManH03", "ManH03_00"));
            cs.Add(new Costume("3", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "블루블루맨 머리", "Blue man head", "ManH04", "ManH04_00"));
            cs.Add(new Costume("4", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "레옹 머리", "Leon head", "ManH05", "ManH05_00"));
            cs.Add(new Costume("5", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "그린그린맨 머리", "Green man head", "ManH06", "ManH06_00"));
            cs.Add(new Costume("6", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "검정검정맨 머리", "Dark man head", "ManH07", "ManH07_00"));
            cs.Add(new Costume("7", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "스포티 헤어","Sporty hair", "ManH08", "ManH08_00"));
            cs.Add(new Costume("8", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "박쥐가면","Bat mask", "ManH09", "ManH09_00"));
            cs.Add(new Costume("9", Type.Head, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "꽁지머리", "Tail hair", "ManH10", "ManH10_00"));
            cs.Add(new Costume("10", Type.Head, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "빨강머리", "Read hair", "ManH11", "ManH11_00"));
            cs.Add(new Costume("11", Type.Head, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "토끼가면", "Rabbit mask", "ManH12", "ManH12_00"));
            cs.Add(new Costume("12", Type.Head, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "오대오", "5VS5", "ManH13", "ManH13_00"));
            cs.Add(new Costume("13", Type.Head, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "스냅백", "Snapback", "ManH14", "ManH14_00"));
            cs.Add(new Costume("14", Type.Head, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "사이클롭스 머리", "Cyclopse head", "ManH15", "ManH15_00"));
            cs.Add(new Costume("15", Type.Head, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "턱수염", "Beard", "ManH16", "ManH16_00"));
            cs.Add(new Costume("16", Type.Head, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "스포츠 스타", "Sports star", "ManH17", "ManH17_00"));
            cs.Add(new Costume("17", Type.Head, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "강철맨 가면", "Steel man mask", "ManH18", "ManH18_00"));
            cs.Add(new Costume("18", Type.Head, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "대장맨 가면", "Captain man mask", "ManH19", "ManH19_00"));
            cs.Add(new Costume("19", Type.Head, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "하이바", "Protect helmet", "ManH20", "ManH20_00"));
            cs.Add(new Costume("20", Type.Head, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "고무고무맨 모자", "Rubberman hat", "ManH21", "ManH21_00"));
            cs.Add(new Costume("21", Type.Head, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "무사도 머리", "Warrior hair", "ManH22", "ManH22_00"));
            cs.Add(new Costume("22", Type.Head, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "제이슨 가면", "Jason mask", "ManH23", "ManH23_00"));
            cs.Add(new Costume("23", Type.Head, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "서부모자", "Western hat", "ManH24", "ManH24_00"));
            cs.Add(new Costume("24", Type.Head, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "물음표맨 복면", "Question man mask", "ManH25", "ManH25_00"));
            // Upper pieces reuse three meshes (ManU01–ManU03) and differ by texture, so mesh alone
            // does not identify a piece.
            cs.Add(new Costume("0", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.0F, "보라보라맨 상의", "Purple man top", "ManU01", "ManU01_00"));
            cs.Add(new Costume("1", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "촛불맨 상의", "Candle man top", "ManU02", "ManU02_00"));
            cs.Add(new Costume("2", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "민소매", "Sleeveless", "ManU02", "ManU02_01"));
            cs.Add(new Costume("3", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "블루블루맨 상의", "Blue man top", "ManU03", "ManU03_00"));
            cs.Add(new Costume("4", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "와이셔츠", "Yshirts", "ManU03", "ManU03_01"));
            cs.Add(new Costume("5", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "그린그린맨 상의", "Green man top", "ManU01", "ManU01_01"));
            cs.Add(new Costume("6", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "블랙블랙맨 상의", "Dark man top", "ManU01", "ManU01_02"));
            cs.Add(new Costume("7", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "스포티 상의", "Sporty top", "ManU01", "ManU01_03"));
            cs.Add(new Costume("8", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "문신 왼팔", "Left arm tattoo", "ManU01", "ManU01_04"));
            cs.Add(new Costume("9", Type.Upper, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "용병 상의", "Mercenary top", "ManU02", "ManU02_02"));
            cs.Add(new Costume("10", Type.Upper, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "죄수복 상의", "Prisoner top", "ManU02", "ManU02_03"));
            cs.Add(new Costume("11", Type.Upper, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "변태 상의", "Pervert top", "ManU02", "ManU02_04"));
            cs.Add(new Costume("12", Type.Upper, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "핑크팬더 상의", "Pink panther top", "ManU03", "ManU03_02"));
            cs.Add(new Costume("13", Type.Upper, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "야구점퍼", "Baseball jumper", "ManU03", "ManU03_03"));
            cs.Add(new Costume("14", Type.Upper, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "사이클롭스 상의", "Cyclopse top", "ManU02", "ManU02_05"));
            cs.Add(new Costume("15", Type.Upper, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "검정 반팔티", "Black Tshirts", "ManU01", "ManU01_05"));
            cs.Add(new Costume("16", Type.Upper, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "스포츠 스타 상의", "Sprots star top", "ManU01", "ManU01_06"));
            cs.Add(new Costume("17", Type.Upper, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "강철맨 상의", "Steel man top", "ManU01", "ManU01_07"));
            cs.Add(new Costume("18", Type.Upper, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "대장맨 상의", "Captain man top", "ManU02", "ManU02_06"));
            cs.Add(new Costume("19", Type.Upper, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "불꽃남자 상의", "Passion man top", "ManU02", "ManU02_07"));
            cs.Add(new Costume("20", Type.Upper, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "고무고무맨 상의", "Rubber man top", "ManU03", "ManU03_04"));
            cs.Add(new Costume("21", Type.Upper, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "무사도 상의", "Warrior top", "ManU01", "ManU01_08"));
            cs.Add(new Costume("22", Type.Upper, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "제이슨 상의", "Jason top", "ManU02", "ManU02_08"));
            cs.Add(new Costume("23", Type.Upper, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "서부맨 상의", "Wastern style top", "ManU02", "ManU02_09"));
            cs.Add(new Costume("24", Type.Upper, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "물음표맨 상의", "Question man top", "ManU01", "ManU01_09"));
            // Every Lower piece shares the ManL01 mesh; only the texture suffix differs.
            cs.Add(new Costume("0", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0F, "보라보라맨 바지", "Purple man pants", "ManL01", "ManL01_00"));
            cs.Add(new Costume("1", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "촛불맨 바지", "Candle man pants", "ManL01", "ManL01_01"));
            cs.Add(new Costume("2", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "드레드 바지", "Dread pants", "ManL01", "ManL01_02"));           

            cs.Add(new Costume("3", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "블루블루맨 바지", "Blue man pants", "ManL01", "ManL01_03"));
            cs.Add(new Costume("4", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "정장 바지", "Suit pants", "ManL01", "ManL01_04"));
            cs.Add(new Costume("5", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "그린그린맨 바지", "Green man pants", "ManL01", "ManL01_05"));
            cs.Add(new Costume("6", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "블랙블랙맨 바지", "Dark man pants", "ManL01", "ManL01_06"));
            cs.Add(new Costume("7", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "스포티 바지", "Sporty pants", "ManL01", "ManL01_07"));
            cs.Add(new Costume("8", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "보라색 바지", "Purple pants", "ManL01", "ManL01_08"));
            cs.Add(new Costume("9", Type.Lower, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "용벙 바지", "Mercenary pants", "ManL01", "ManL01_09"));
            cs.Add(new Costume("10", Type.Lower, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "죄수복 바지", "Prisoner pants", "ManL01", "ManL01_10"));
            cs.Add(new Costume("11", Type.Lower, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "변태 바지", "Pervert pants", "ManL01", "ManL01_11"));
            cs.Add(new Costume("12", Type.Lower, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "핑크팬더 바지", "Pink panther pants", "ManL01", "ManL01_12"));
            cs.Add(new Costume("13", Type.Lower, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "반바지", "Shorts", "ManL01", "ManL01_13"));
            cs.Add(new Costume("14", Type.Lower, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "사이클롭스 바지", "Cyclopse pants", "ManL01", "ManL01_14"));
            cs.Add(new Costume("15", Type.Lower, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "노랑바지", "Yellow pants", "ManL01", "ManL01_15"));
            cs.Add(new Costume("16", Type.Lower, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "스포츠 스타 바지", "Sports star pants", "ManL01", "ManL01_16"));
            cs.Add(new Costume("17", Type.Lower, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "강철맨 바지", "Steel man pants", "ManL01", "ManL01_17"));
            cs.Add(new Costume("18", Type.Lower, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "대장맨 바지", "Captain man pants", "ManL01", "ManL01_18"));
            cs.Add(new Costume("19", Type.Lower, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "불꽃남자 바지", "Passion man pants", "ManL01", "ManL01_19"));
            cs.Add(new Costume("20", Type.Lower, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "고무고무맨 바지", "Rubber man pants", "ManL01", "ManL01_20"));
            cs.Add(new Costume("21", Type.Lower, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "무사도 바지", "Warrior pants", "ManL01", "ManL01_21"));
            cs.Add(new Costume("22", Type.Lower, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "제이슨 바지", "Jason pants", "ManL01", "ManL01_22"));
            cs.Add(new Costume("23", Type.Lower, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "서부맨 바지", "Watern stype pants", "ManL01", "ManL01_23"));
            cs.Add(new Costume("24", Type.Lower, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "물음표맨 바지", "Questioin man pants", "ManL01", "ManL01_24"));

            // Bags pass the same name for mesh and texture in most entries. Their setIds run to
            // "25", one more than Head, Upper and Lower.
            cs.Add(new Costume("0", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "네모가방", "Square bag", "BP01","BP01"));
            cs.Add(new Costume("1", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "학생가방", "Student bag", "BP02", "BP02"));
            cs.Add(new Costume("2", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "등산가방", "Outdoor backpack", "BP03", "BP03"));
            cs.Add(new Costume("3", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "스케이드보드A", "Skateboard A", "BP04", "BP04"));
            cs.Add(new Costume("4", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "스케이드보드B", "Skateboard B", "BP05", "BP05"));
            cs.Add(new Costume("5", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "스케이드보드C", "Skateboard C", "BP06", "BP06"));
            cs.Add(new Costume("6", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "기타A", "Guitar A", "BP07", "BP07"));
            cs.Add(new Costume("7", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "기타B", "Guitar B", "BP08", "BP08"));
            cs.Add(new Costume("8", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "기타C", "Guitar C", "BP09", "BP09"));
            cs.Add(new Costume("9", Type.Bag, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "튜브", "Swimming tube", "BP10", "BP10"));
            cs.Add(new Costume("10", Type.Bag, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "세탁기", "Washer", "BP11", "BP11"));
            cs.Add(new Costume("11", Type.Bag, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "타이어", "Tier", "BP12", "BP12"));
            cs.Add(new Costume("12", Type.Bag, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "관", "Coffin", "BP13", "BP13"));
            cs.Add(new Costume("13", Type.Bag, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "이발소간판", "Baber shop sign", "BP14", "BP14"));
            cs.Add(new Costume("14", Type.Bag, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "후라이팬", "Frying pan", "BP15", "BP15"));
            cs.Add(new Costume("15", Type.Bag, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "사다리", "Ladder", "BP16", "BP16"));
            cs.Add(new Costume("16", Type.Bag, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "물통", "Bucket", "BP17", "BP17"));
            cs.Add(new Costume("17", Type.Bag, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "신호등", "Traffic pole", "BP18", "BP18"));
            cs.Add(new Costume("18", Type.Bag, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "전화기", "Telephone", "BP19", "BP19"));
            cs.Add(new Costume("19", Type.Bag, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "댕댕이집", "Dog house", "BP20", "BP20"));
            cs.Add(new Costume("20", Type.Bag, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "소화기", "Fire extinguiser", "BM21", "BP21"));
            cs.Add(new Costume("21", Type.Bag, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "가스통", "Gas cylinder", "BP22", "BP22"));
            cs.Add(new Costume("22", Type.Bag, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "자판기", "Vending machine", "BP23", "BP23"));
            cs.Add(new Costume("23", Type.Bag, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "햄버거", "Hamburger", "BP24", "BP24"));
            cs.Add(new Costume("24", Type.Bag, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "마이크", "MIC", "BM25", "BP25"));
            cs.Add(new Costume("25", Type.Bag, Money.Type.Ruby, 500, Stat.Type.Pow, 0.5F, "카세트 플레이어", "Cassette player", "BM26", "BP26"));
            
            // Pets pair a mesh name with a texture name from a separate naming scheme, so the two
            // strings do not match.
            cs.Add(new Costume("0", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "노랑 팩맨", "Yellow packman", "Pet01_00", "PetA_00"));
            cs.Add(new Costume("1", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "파랑이", "Blueney", "Pet01_01", "PetA_01"));
            cs.Add(new Costume("2", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "분노한 팩맨", "Angry packman", "Pet01_02", "PetA_02"));
            cs.Add(new Costume("3", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "돌연변이 팩맨", "Mutant packman", "Pet01_03", "PetA_03"));
            cs.Add(new Costume("4", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "퍼즐큐브", "Puzzle cube", "Pet02_00", "PetB_00"));
            cs.Add(new Costume("5", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "퍼즐큐브 블랙앤화이트", "Puzzel cube BNW", "Pet02_01", "PetB_01"));
            cs.Add(new Costume("6", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "퍼즐큐브 레드", "Puzzel cube red", "Pet02_02", "PetB_02"));
            cs.Add(new Costume("7", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "천재의 퍼즐큐브", "Puzzle cube of genius", "Pet02_03", "PetB_03"));
            cs.Add(new Costume("8", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "붉은 문어", "Red octopus", "Pet03_00","Pet03_00"));
            cs.Add(new Costume("9", Type.Pet, Money.Type.Ruby, 100, Stat.Type.Pow, 0.1F, "노랑 문어", "Yellow octopus", "Pet03_01","Pet03_01"));
            cs.Add(new Costume("10", Type.Pet, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "외눈박이 문어", "Cyclopse octopus", "Pet03_02", "Pet03_02"));
            cs.Add(new Costume("11", Type.Pet, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "사이버 문어", "Cyber octopus", "Pet03_03", "Pet03_03"));
            cs.Add(new Costume("12", Type.Pet, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "돌연변이 문어", "Mutant octopus", "Pet03_04","Pet03_04"));
            cs.Add(new Costume("13", Type.Pet, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "미사일", "Missile", "Pet04_00", "PetD_00"));
            cs.Add(new Costume("14", Type.Pet, Money.Type.Ruby, 200, Stat.Type.Pow, 0.2F, "연필", "Pencil", "Pet04_01", "PetD_01"));
            cs.Add(new Costume("15", Type.Pet, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "마법총", "Magic gun", "Pet04_02", "PetD_02"));
            cs.Add(new Costume("16", Type.Pet, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "무지개 미사일", "Rainbow missile", "Pet04_03", "PetD_03"));
            cs.Add(new Costume("17", Type.Pet, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "빨간 댕댕이", "Red dog", "Pet05_00", "PetE_00"));
            cs.Add(new Costume("18", Type.Pet, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "품격있는 개", "Gentle dog", "Pet05_01", "PetE_01"));
            cs.Add(new Costume("19", Type.Pet, Money.Type.Ruby, 300, Stat.Type.Pow, 0.3F, "개도루팡", "Theif dog", "Pet05_02", "PetE_02"));
            cs.Add(new Costume("20", Type.Pet, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "사이보그독", "Cyber dog", "Pet05_03", "PetE_03"));
            cs.Add(new Costume("21", Type.Pet, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "외눈박이새", "Cyclopse bird", "Pet06_00", "PetF_00"));
            cs.Add(new Costume("22", Type.Pet, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "빨강이", "Redy", "Pet06_01", "PetF_01"));
            cs.Add(new Costume("23", Type.Pet, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "보라돌이", "Purploy", "Pet06_02", "PetF_02"));
            cs.Add(new Costume("24", Type.Pet, Money.Type.Ruby, 400, Stat.Type.Pow, 0.4F, "닌자버드", "Ninja bird", "Pet06_03", "PetF_03"));
            cs.Add(new Costume("25", Type.Pet, Money.Type.Ruby, 500, Stat.Type.Pow, 0.5F, "황금병아리", "Golden chick", "Pet06_04","PetF_04"));

            
            // `all` is assigned only after the whole list is built, so code reading it sees the
            // full catalogue.
            all = cs;
        }

        /// <summary>
        /// The saved part of a costume. Odin's HorizontalGroup and HideLabel attributes lay the
        /// three fields out on one unlabeled inspector row. `ins` is NonSerialized, so after
        /// loading it is null until Init is called.
        /// </summary>
        [System.Serializable]
        public class S
        {
            [HorizontalGroup("H"), HideLabel]
            public bool isEquiped;
            [HorizontalGroup("H"), HideLabel]
            public string setId;
            [HorizontalGroup("H"), HideLabel]
            public Type type;
            [NonSerialized]
            public Costume ins;

            /// <summary>
            /// Takes the first catalogue entry whose setId and type both match and clones it,
            /// leaving the catalogue entry untouched. It then links the clone to this S. If nothing
            /// matches, Find returns null and the Clone call throws NullReferenceException.
            /// </summary>
            public void Init()
            {
                ins = (Costume)Costume.all.Find(x => x.s.setId == setId && x.s.type == type).Clone();
                ins.s = this;
            }
            /// <summary>
            /// MemberwiseClone also copies `ins`, which would leave both S objects sharing one
            /// instance. Init then replaces it with a new clone linked to the new S.
            /// </summary>
            public S Clone()
            {
                S ret = (S)this.MemberwiseClone();
                ret.Init();
                return ret;
            }
            public S() { }
        }
        /// <summary>
        /// Together with setId, this forms the lookup key; it also selects the icon prefix in the
        /// Costume constructor.
        /// </summary>
        public enum Type { Head, Upper, Lower, Bag, Pet }
    }

    /// <summary>
    /// A relic granting two stat bonuses, identified by s.id alone. The constructor sets no price
    /// or desc; GetDesc builds the display text from the two stat/multiplier pairs.
    /// </summary>
    public class Relic : Item
    {
        public S s;
        /// <summary>
        /// The two stats may be the same type, as in relic_01 and relic_20. Both still appear as
        /// separate lines in GetDesc.
        /// </summary>
        public Stat.Type stat0, stat1;
        public float statMulti0, statMulti1;
        public static List<Relic> all;

        public Relic(string id, Stat.Type _stat0, float _statMulti0, Stat.Type _stat1, float _statMulti1, string _titleKo, string _titleEn)
        {
            s = new S() { id = id };
            stat0 = _stat0;
            stat1 = _stat1;
            statMulti0 = _statMulti0;
            statMulti1 = _statMulti1;
            title = JLang.Get(_titleKo, _titleEn);

            // Icons load by id, for example "IconsRelic/relic_05". Outside play mode, icon stays
            // null.
            if (Application.isPlaying)
                icon = Resources.Load<Sprite>("IconsRelic/" + s.id);
        }
        /// <summary>
        /// Looks up each stat's title in Stat.all and appends its multiplier × 100. relic_02, for
        /// example, gives "&lt;Pow title&gt;:10%", a newline, then "&lt;Hp title&gt;:10%".
        /// </summary>
        public string GetDesc()
        {
            string ret = string.Empty;
            ret += Stat.all[stat0].title + ":" + (statMulti0 * 100).ToString() + "%";
            ret += "\n";
            ret += Stat.all[stat1].title + ":" + (statMulti1 * 100).ToString() + "%";
            return ret;
        }

        /// <summary>
        /// 20 relics, relic_01 through relic_20, each giving 0.1 on both of its stats. Ids are
        /// unique here, so the id-only lookup in S.Init is unambiguous.
        /// </summary>
        static Relic()
        {
            List<Relic> relics = new List<Relic>();
            //2 stat
            relics.Add(new Relic("relic_01", Stat.Type.Pow, 0.1f, Stat.Type.Pow, 0.1F,"힘의 양말", "Socks of power"));
            relics.Add(new Relic("relic_02", Stat.Type.Pow, 0.1f, Stat.Type.Hp, 0.1F,"체력의 양말", "Socks of health"));            
            relics.Add(new Relic("relic_03", Stat.Type.Gold, 0.1f, Stat.Type.Pow, 0.1F,"탐욕의 장갑", "Gloves of greed"));
            relics.Add(new Relic("relic_04", Stat.Type.CriRate, 0.1f, Stat.Type.Pow, 0.1F,"크리티컬 장갑", "Critlcal globe"));
            relics.Add(new Relic("relic_05", Stat.Type.CriChance, 0.1f, Stat.Type.Pow, 0.1F,"치명적인 팬티", "Critical pants"));
            relics.Add(new Relic("relic_06", Stat.Type.GenBX2, 0.1f, Stat.Type.Pow, 0.1F,"기술의 팬티", "Pants of technic"));
            relics.Add(new Relic("relic_07", Stat.Type.MergeBX2, 0.1f, Stat.Type.Pow, 0.1F,"신나는 카세트", "Cool cassete tape"));
            relics.Add(new Relic("relic_08", Stat.Type.DigRubyX2, 0.1f, Stat.Type.Pow, 0.1F,"탐욕의 카세트", "Cassete tape of greed"));
            relics.Add(new Relic("relic_09", Stat.Type.DigEmeraldX2, 0.1f, Stat.Type.Pow, 0.1F,"스포티 스냅백", "Sporty snapback"));
            relics.Add(new Relic("relic_10", Stat.Type.HeadPow, 0.1f, Stat.Type.Pow, 0.1F,"마법의 벙거지", "Magic hat"));
            relics.Add(new Relic("relic_11", Stat.Type.UBodyPow, 0.1f, Stat.Type.Pow, 0.1F,"해골 반지", "Skull ring"));
            relics.Add(new Relic("relic_12", Stat.Type.LBodyPow, 0.1f, Stat.Type.Pow, 0.1F,"황금 반지", "Golden ring"));
            relics.Add(new Relic("relic_13", Stat.Type.BagPow, 0.1f, Stat.Type.Pow, 0.1F,"인디언 도끼", "Indian axe"));
            relics.Add(new Relic("relic_14", Stat.Type.PetPow, 0.1f, Stat.Type.Pow, 0.1F,"산약 도끼", "Mountain axe"));
            relics.Add(new Relic("relic_15", Stat.Type.Skill0Cool, 0.1f, Stat.Type.Pow, 0.1F,"여우탈", "Fox mask"));
            relics.Add(new Relic("relic_16", Stat.Type.Skill1Cool, 0.1f, Stat.Type.Pow, 0.1F,"호랑이탈", "Tiger mask"));            
            relics.Add(new Relic("relic_17", Stat.Type.Pow, 0.1f,Stat.Type.GenBX2, 0.1f, "푸른 원숭이탈", "Blue monkey mask"));
            relics.Add(new Relic("relic_18", Stat.Type.Skill1Cool, 0.1f, Stat.Type.Gold, 0.1f, "럭셔리 운동화", "Luxury shoes"));
            relics.Add(new Relic("relic_19", Stat.Type.MergeBX2, 0.1f, Stat.Type.Pow, 0.1f, "핫핑크 운동화", "Hot pink shoes"));
            relics.Add(new Relic("relic_20", Stat.Type.Hp, 0.1f, Stat.Type.Hp, 0.1f, "마법의 운동화", "Magical shoes"));
            all = relics;
        }

        /// <summary>
        /// The saved part of a relic. Odin's ValueDropdown calls GetIds by name to offer the
        /// catalogue ids in the inspector. `q` is stored beside the id and copied by Clone.
        /// </summary>
        [System.Serializable]
        public class S
        {
            [HorizontalGroup("H"), HideLabel, ValueDropdown("GetIds")]
            public string id;
            [HorizontalGroup("H"), LabelWidth(30)]
            public int q;

            [NonSerialized]
            public Relic ins;

            /// <summary>
            /// Returns ids in catalogue order. Reading Relic.all here runs the static constructor
            /// if needed; in the editor, that builds entries without icons.
            /// </summary>
            public static List<string> GetIds()
            {
                List<string> rs = new List<string>();
                for (int i = 0; i < Relic.all.Count; i++)
                    rs.Add(Relic.all[i].s.id);
                return rs;
            }

            /// <summary>
            /// Same pattern as Costume.S.Init, but matched on id only. An unknown id makes Find
            /// return null, and the Clone call then throws.
            /// </summary>
            public void Init()
            {
                ins = (Relic)Relic.all.Find(x => x.s.id == id).Clone();
                ins.s = this;
            }
            /// <summary>
            /// Replaces the `ins` copied by MemberwiseClone with a fresh instance linked to the new
            /// S, so the two S objects do not share one relic.
            /// </summary>
            public S Clone()
            {
                S ret = (S)this.MemberwiseClone();
                ret.Init();
                return ret;
            }
        }
    }
    /// <summary>
    /// A levelled relic with a single stat. Its saved level s.l drives its value, price and second
    /// description through ApplyLv. OnBuy spends currency and raises the level.
    /// </summary>
    public class RelicAdv : Item
    {
        public S s;
        public Type type;
        /// <summary>
        /// Not set in the shown code. OnBuy's callback calls UpdateUi on it, so it must be assigned
        /// before that callback runs.
        /// </summary>
        public UiRelicAdvLi uiLi;
        public Stat.Type statType;
        public float statMulti;
        /// <summary>
        /// desc1 holds the filled-in text shown to the player. desc1I keeps the raw template with
        /// its placeholders, so every ApplyLv starts again from unfilled placeholders. Filling
        /// desc1 in place would leave nothing to replace on the next level.
        /// </summary>
        private string desc1 = string.Empty;
        private string desc1I = string.Empty;
        public float chance;
        public float chanceI;
        public static List<RelicAdv> all;

        /// <summary>
        /// string.Clone returns the same instance, which is harmless because strings are immutable.
        /// Later reassignments of desc1 never change desc1I.
        /// </summary>
        public RelicAdv(string id, Stat.Type _statType, float _statMulti, string titleKo, string titleEn, string descKo, string descEn, string desc1Ko, string desk1En)
        {
            s = new S() { id = id };
            title = JLang.Get(titleKo,titleEn);
            desc = JLang.Get(descKo, descEn);
            desc1 = JLang.Get(desc1Ko,desk1En);
            desc1I = (string)desc1.Clone();
            statType = _statType;
            statMulti = _statMulti;

            if (Application.isPlaying)
                icon = Resources.Load<Sprite>("IconsRelic/" + s.id);
        }
        public string GetDesc()
        {
            return desc;
        }
        /// <summary>
        /// Until ApplyLv has run, this returns the raw template with its placeholders. S.Init
        /// always calls ApplyLv on the copies it creates.
        /// </summary>
        public string GetDesc1()
        {
            return desc1;
        }
        /// <summary>
        /// Both placeholder pairs receive the same two numbers, so a template may use either style.
        /// For super_relic_01 (statMulti 0.1) at level 1: val = 0.1, nextVal = 0.2, money = 20, and
        /// the English text becomes "Chance 0.1% -&gt; 0.2%". The raw value is inserted before the
        /// template's "%". The price depends only on the level: level 0 costs 10.
        /// </summary>
        public void ApplyLv()
        {            
            val = statMulti * s.l;
            nextVal = statMulti * ( s.l+1);
            desc1 = desc1I.Replace("[c0]",val.ToString()).Replace("[c1]",nextVal.ToString()).Replace("[vp0]",val.ToString()).Replace("[vp1]", nextVal.ToString());
            money = 10 * (s.l + 1);
        }
        /// <summary>
        /// Pays s.ins.money in Dia through User.ins.UseMoney and passes the level-up as a callback,
        /// so the level only rises when UseMoney invokes it. Inside the callback, ApplyLv runs
        /// before UpdateStats and UpdateUi, so whatever those read from this relic already reflects
        /// the new level.
        /// </summary>
        public void OnBuy()
        {
            User.ins.UseMoney(Money.Type.Dia, s.ins.money, true, () => 
            {
                s.l++;
                ApplyLv();
                User.ins.UpdateStats();
                uiLi.UpdateUi();
            });
        }
        /// <summary>
        /// 10 levelled relics, super_relic_01 through super_relic_10. None sets a currency or price
        /// here; the price comes entirely from ApplyLv.
        /// </summary>
        static RelicAdv()
        {
            List<RelicAdv> relics = new List<RelicAdv>();
            relics.Add(new RelicAdv("super_relic_01", Stat.Type.Ar_dungeonRewardX2, 0.1F, "황금왕관", "Golden Crown", "일정확률로 던전 퀘스트 보상 2배 획득", "Dungen quest reward X2","확률 [c0]% -> [c1]%", "Chance [c0]% -> [c1]%"));
            relics.Add(new RelicAdv("super_relic_02", Stat.Type.AttackSpeed, 0.02F, "해골 왕관", "Skull crown", "공격 속도가 증가합니다.", "Add attack speed","공격속도 [vp0]% -> [vp1]%", "Attack speed [vp0]% -> [vp1]%"));
            relics.Add(new RelicAdv("super_relic_03", Stat.Type.Ar_moveSpeed, 0.1F, "신속의 운동화", "Shoes of speed", "이동속도가 증가합니다.", "Add moving speed", "이동속도 [vp0]% -> [vp1]%", "Moving speed [vp0]% -> [vp1]%"));
            relics.Add(new RelicAdv("super_relic_04", Stat.Type.ar_chestPow, 0.05F, "탐욕의 운동화", "Shoes of greed", "획득한 보물상자 100개당 공격력증가", "Add power per 100 treasures chest.", "공격력 [vp0]% -> [vp1]% [최대 2000% 적용]", "Power [vp0]% -> [vp1]% [Max 2000%]"));
            relics.Add(new RelicAdv("super_relic_05", Stat.Type.ar_attendancePow, 0.02F, "성실의 하이바", "Helmet of dignity", "출석 체크 1일당 공격력증가", "Add power per 1 attendance", "공격력 [vp0]% -> [vp1]% [최대 2000% 적용]", "Power [vp0]% -> [vp1]% [Max 2000%]"));
            relics.Add(new RelicAdv("super_relic_06", Stat.Type.ar_bossKillPow, 0.05F, "승리의 하이바", "Helmet of victory", "보스킬 50마리당 공격력증가", "Add power per 50 boss kills", "공격력 [vp0]% -> [vp1]% [최대 2000% 적용]", "Power [vp0]% -> [vp1]% [Max 2000%]"));
            relics.Add(new RelicAdv("super_relic_07", Stat.Type.ar_defensePow, 0.05F, "방어의 장갑", "Glove of defense", "방어전 50회 성공당 공격력증가", "Add power per 50 defense", "공격력 [vp0]% -> [vp1]% [최대 2000% 적용]", "Power [vp0]% -> [vp1]% [Max 2000%]"));
            relics.Add(new RelicAdv("super_relic_08", Stat.Type.ar_deathPow, 0.05F, "죽음의 장갑", "Glove of death", "죽은횟수 100회당 공격력증가", "Add power per 100 death", "공격력 [vp0]% -> [vp1]% [최대 2000% 적용]", "Power [vp0]% -> [vp1]% [Max 2000%]"));
            relics.Add(new RelicAdv("super_relic_09", Stat.Type.ar_dungeonPow, 0.1F, "바람개비 모자", "Hat of wind", "던전입장 50회당 공격력 증가", "Add power per 50 dugeon tries", "공격력 [vp0]% -> [vp1]% [최대 2000% 적용]", "Power [vp0]% -> [vp1]% [Max 2000%]"));
            relics.Add(new RelicAdv("super_relic_10", Stat.Type.ar_dragonPow, 0.1F, "소환의 모자", "Hat of summoner", "드래곤도전 50회당 공격력 증가", "Add power per 50 dragon kill tries", "공격력 [vp0]% -> [vp1]% [최대 2000% 적용]", "Power [vp0]% -> [vp1]% [Max 2000%]"));
            all = relics;
        }

        /// <summary>
        /// The saved part of a levelled relic. `l` is the level that ApplyLv and OnBuy read and
        /// raise; `ins` is rebuilt by Init after loading.
        /// </summary>
        [System.Serializable]
        public class S
        {
            [HorizontalGroup("H"), HideLabel, ValueDropdown("GetIds")]
            public string id;
            [HorizontalGroup("H"), LabelWidth(30)]
            public int l;

            [NonSerialized]
            public RelicAdv ins;

            public static List<string> GetIds()
            {
                List<string> rs = new List<string>();
                for (int i = 0; i < RelicAdv.all.Count; i++)
                    rs.Add(RelicAdv.all[i].s.id);
                return rs;
            }

            /// <summary>
            /// Unlike the other Init methods, this one also calls ApplyLv. Without that call, a
            /// freshly loaded relic would show price 0 and the raw desc1 template until its first
            /// purchase.
            /// </summary>
            public void Init()
            {
                ins = (RelicAdv)RelicAdv.all.Find(x => x.s.id == id).Clone();
                ins.s = this;
                ins.ApplyLv();
            }
            /// <summary>
            /// The fresh instance from Init also recomputes val, price and text from the copied
            /// level `l`.
            /// </summary>
            public S Clone()
            {
                S ret = (S)this.MemberwiseClone();
                ret.Init();
                return ret;
            }
        }
    }
}
