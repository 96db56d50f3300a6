/*
 * Skill definitions for a boomerang game, each priced in a Money.Type and levelled by ApplyLv.
 * Five kinds exist: battle actives and passives, craft actives and passives, and enchants. Each
 * kind builds a static `all` list of template instances in its static constructor. A small
 * serializable `S` record holds an id and a level, and `S.Init` turns it into a live skill by
 * cloning the matching template and calling ApplyLv. ApplyLv fills in val, nextVal, cost and the
 * description text from the level. Active and craft-passive skills also check a prerequisite level
 * held in `User.ins.s`, and the two Use methods hand the skill to `GM.ins` and stamp a next-use
 * time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

/// <summary>
/// Base for every skill kind; subclasses set the price and value parameters in their constructors
/// and then rely on ApplyLv to derive the level-dependent fields.
/// </summary>
public class Skill : ICloneable
{
    /// <summary>
    /// Cached sprite; the battle subclasses fill it lazily in Icon(), while the craft subclasses
    /// load the sprite again on every call.
    /// </summary>
    protected Sprite icon;
    public string title;
    public string desc;
    /// <summary>
    /// Untouched description template that still contains the placeholders; desc is rebuilt from it
    /// on every ApplyLv, since replacing inside desc itself would find no placeholders after the
    /// first call.
    /// </summary>
    protected string descI = string.Empty;
    public UiSkillLi uiLi;
    public Money.Type priceType; 

    public ValType valType;
    
    public float cost;
    public float val;
    /// <summary>
    /// Cap on val; -1 means no cap, because the checks against it require maxVal &gt; 0 (except the
    /// negative-factor branch in Craft.Passive).
    /// </summary>
    public float maxVal = -1;
    /// <summary>
    /// Set by the passive subclasses' ApplyLv once val has hit maxVal; the base class never sets
    /// it.
    /// </summary>
    public bool isMaxValReached;

    /// <summary>
    /// Level-1 price and per-level price growth rate used by the cost formula at the end of
    /// ApplyLv.
    /// </summary>
    protected float priceI;
    protected float priceMuti;

    /// <summary>
    /// Level-1 value and per-level step; whether the step is added or used as a multiplier depends
    /// on valType.
    /// </summary>
    protected float valI;
    protected float valFactor;
    /// <summary>
    /// Value at the next level, kept only so the [v1] placeholder can show the upgrade preview.
    /// </summary>
    protected float nextVal;
    public Skill()
    {
        
    }

    /// <summary>
    /// Shallow copy: reference fields such as s and icon end up shared with the source, so the
    /// S.Init methods reassign s where the clone must own its own record.
    /// </summary>
    public virtual object Clone()
    {
        return this.MemberwiseClone();
    }

    /// <summary>
    /// Levels start at 1, so level 1 yields valI and each level above adds one step. _lv is a
    /// float, so fractional levels pass straight through the formulas.
    /// </summary>
    public virtual void ApplyLv(float _lv)
    {
        switch (valType)
        {
            // Linear growth. Example: Magnet has valI 10 and valFactor -0.1, so at level 3 val =
            // 10 - 0.1 × 2 = 9.8 and nextVal = 9.7.
            case ValType.Add:
                val = valI + valFactor * (_lv-1);
                nextVal = valI + valFactor * _lv;
                desc = descI.Replace("[v0]", val.ToString()).Replace("[v1]", nextVal.ToString());
                break;
            // Growth is proportional to valI. Example: PowX2 has valI 5 and valFactor 0.03, so at
            // level 3 val = 5 × 1.06 = 5.3 and nextVal = 5 × 1.09 = 5.45.
            case ValType.Multiply:
                val = valI * (1 + valFactor * (_lv - 1));
                nextVal = valI * (1 + valFactor * _lv);
                desc = descI.Replace("[v0]", val.ToString()).Replace("[v1]", nextVal.ToString());
                break;
            // Percent and PercentAdd share one formula and differ only for the callers that read
            // valType; the value is a fraction, so 0.04 means 4%.
            case ValType.Percent:
            case ValType.PercentAdd:
                val = valI + valFactor * (_lv - 1);
                nextVal = valI + valFactor * _lv;
                // Both placeholders show the fraction as a percent rounded to two decimals: val
                // 0.04 gives round(400) / 100 = 4, and 0.0125 gives 1.25.
                desc = descI.Replace("[v0]", (Mathf.RoundToInt(val * 10000) / 100f).ToString()).Replace("[v1]", (Mathf.Round(nextVal * 10000) / 100f).ToString());
                break;

        }
        // The price grows linearly and levels at or below 1 cost exactly priceI. Example: PowX2 at
        // level 4 costs 300 × (1 + 0.3 × 3) = 570.
        cost = priceI * (1 + priceMuti * Mathf.Max(0, _lv - 1));
    }
    
    /// <summary>
    /// Default for kinds that have no icon; every subclass here overrides it.
    /// </summary>
    public virtual Sprite Icon()
    {
        return null;
    }

    public class Battle
    {
        /// <summary>
        /// Battle skill that is triggered for a limited duration; its level sets the duration,
        /// while the cooldown stays at the coolTime field.
        /// </summary>
        public class Active : Skill
        {
            public S s;
            public string requireId;
            public float requireSkillLv = 1;
            public bool isOpen;
            /// <summary>
            /// Cooldown in seconds that Use adds to the current time; ApplyLv does not change it,
            /// unlike Craft.Active, where the level sets coolTime.
            /// </summary>
            public float coolTime = 30;
            public float duration = 5;

            /// <summary>
            /// Template list, one instance per skill id; S.Init clones from here and the Odin
            /// dropdown lists its ids. It is filled in the static constructor on first access to
            /// the type.
            /// </summary>
            public static List<Active> all;
            static Active()
            {
                var list = new List<Active>();
                
                // PowX2 has Id.None as prerequisite with level 0, so its open check passes whether
                // or not a record with that id exists.
                list.Add(new Active(
                    Id.PowX2, 
                    Id.None, 0,
                    Money.Type.Gold, 300, 0.3f, 
                    ValType.Multiply, 5, 0.03f, 
                    "공격력 2배", "Power X2",
                    "공격력이 2배가 됩니다.\n지속시간 : [v0]초 -> [v1]초", "Power X2\nDuration : [v0]s -> [v1]s"));
                // Each later entry requires the previous one at level 5, forming the chain PowX2 →
                // ForceCri → AttackSpdX3 → BigB.
                list.Add(new Active(
                    Id.ForceCri, Id.PowX2, 5,
                    Money.Type.Ruby, 30, 0.3f,
                    ValType.Multiply, 5, 0.03f,
                        "무조건 크리티컬", "Force critical",
                        "100% 확률로 크리티컬 공격을 합니다.\n지속시간 : [v0]초 -> [v1]초", "100% Critical\nDuration : [v0]s -> [v1]s"));
                list.Add(new Active(
                    Id.AttackSpdX3, Id.ForceCri, 5,
                        Money.Type.Ruby, 50, 0.3f,
                        ValType.Multiply, 5, 0.03f,
                        "공속 3배", "Attack speed X3",
                        "공속이 3배가 됩니다.\n지속시간 : [v0]초 -> [v1]초", "Attack speed X3\nDuration : [v0]s -> [v1]s"));
                list.Add(new Active(
                    Id.BigB, Id.AttackSpdX3, 5,
                        Money.Type.Emerald, 50, 0.3f,
                        ValType.Multiply, 5, 0.03f,
                        "트리플샷", "Triple Shot",
                        "부매랑을 동시에 3개 발사합니다.\n지속시간 : [v0]초 -> [v1]초", "Shoot multiple boomerang\nDuration : [v0]s -> [v1]s"));
                
                all = list;
            }

            /// <summary>
            /// Title and description pick the Korean or English string through JLang.Get; only
            /// s.id, not the display title, is used for lookups.
            /// </summary>
            public Active(string id, string _requireId, float _requireLv, Money.Type _priceType, float _priceI, float _priceMuti, ValType _valType, float _valI, float _valFactor, string titleKo, string titleEn, string descKo, string descEn)
            {
                s = new S();

                s.id = id;
                requireId = _requireId;

                priceType = _priceType;
                priceI = _priceI;
                priceMuti = _priceMuti;

                valType = _valType; 
                valI = _valI;
                valFactor = _valFactor;

                title = JLang.Get(titleKo, titleEn);
                desc = JLang.Get(descKo, descEn);
                // Keeps the placeholder version before ApplyLv overwrites desc.
                descI = desc;

                requireSkillLv = _requireLv;

                // ApplyLv reads User.ins, so the level-1 pass is skipped outside play mode, where
                // the static constructor can run from the editor dropdown.
                if (Application.isPlaying)
                    ApplyLv(1);
            }

            /// <summary>
            /// Calls the base formulas, mirrors the level into the bound S, then recomputes isOpen
            /// from the player's saved battle skill levels.
            /// </summary>
            public override void ApplyLv(float _lv)
            {
                base.ApplyLv(_lv);

                s.lv = _lv;

                isOpen = true;

                // The Multiply formula's val is a duration in seconds here: 5 s at level 1, 5.15 s
                // at level 2.
                duration = val;

                // isOpen defaults to true and becomes false only when a saved record with
                // requireId exists and its level is below requireSkillLv; a missing record leaves
                // the skill open.
                var skillLv = User.ins.s.skillBattleASs.Find(x => x.id == requireId);
                if(skillLv != null)
                    isOpen = skillLv.lv >= requireSkillLv;
            }

            /// <summary>
            /// Loads from a Resources folder path built from the id; the result, null included, is
            /// cached only once a sprite is found.
            /// </summary>
            public override Sprite Icon()
            {
                if (icon == null)
                    icon = Resources.Load<Sprite>("IconsSkill/" + s.id);
                return icon;
            }

            /// <summary>
            /// Sets the cooldown first, so the time is already stored when GM.ins.UseBattleSkill
            /// runs.
            /// </summary>
            public void Use()
            {
                s.nextUseTime = DateTime.Now.AddSeconds(coolTime);
                GM.ins.UseBattleSkill(this);
                Debug.Log("fucking use! " + DateTime.Now + "/" + s.nextUseTime);
            }

            /// <summary>
            /// String ids double as the keys compared in S.Init, S.GetIds, requireId and the icon
            /// path, so renaming one breaks saved data and asset lookup.
            /// </summary>
            public class Id
            {
                public const string None = "없음";
                public const string PowX2 = "공격력 2배";
                public const string ForceCri = "무조건 크리티컬";
                public const string AttackSpdX3 = "공속 3배";
                public const string BigB = "거대 부메랑";
            }

            /// <summary>
            /// Saved per-player record; ins is NonSerialized and must be rebuilt with Init after
            /// loading.
            /// </summary>
            [Serializable]
            public class S
            {
                [HorizontalGroup("H"), ValueDropdown("GetIds"), HideLabel]
                public string id;
                [NonSerialized]
                public Active ins;
                /// <summary>
                /// Next time the skill may be used, based on local time DateTime.Now.
                /// </summary>
                public DateTime nextUseTime;
                [HorizontalGroup("H"), LabelWidth(30)]
                public float lv = 1;

                /// <summary>
                /// Odin ValueDropdown source: the ids of all templates, in list order.
                /// </summary>
                public static List<string> GetIds()
                {
                    var list = new List<string>();
                    for (int i = 0; i < all.Count; i++)
                        list.Add(all[i].s.id);
                    return list;
                }

                /// <summary>
                /// If no template has this id, Find returns null and the Clone call throws.
                /// </summary>
                public void Init(float _lv)
                {
                    this.lv = _lv;
                    this.ins = (Active)Active.all.Find(x => x.s.id == id).Clone();
                    // MemberwiseClone copied the template's S reference, so rebinding makes
                    // ApplyLv write lv and the record updates into this record instead of the
                    // shared template.
                    this.ins.s = this;
                    this.ins.ApplyLv(lv);
                }
            }
        }
        /// <summary>
        /// Battle stat bonus; statType names the stat, and val is a flat amount (Multiply) or a
        /// fraction (Percent/PercentAdd).
        /// </summary>
        public class Passive : Skill
        {
            public S s;
            public Stat.Type statType;

            public static List<Passive> all;
            static Passive()
            {
                var list = new List<Passive>();


                // Each stat has a gold version with Multiply growth, plus ruby and emerald
                // versions with Percent growth starting at 0% and rising 1% per level.
                list.Add(
                    new Passive("공격력 증가", Stat.Type.Pow,
                    Money.Type.Gold, 10, 0.2f,
                    ValType.Multiply, 10, 0.01f, -1,
                    "공격력 증가", "Power",
                    "[v0] -> [v1]", "[v0] -> [v1]"));

                list.Add(
                    new Passive("공격력 증가 - 루비", Stat.Type.Pow,
                    Money.Type.Ruby, 10, 0.2f,
                    ValType.Percent, 0, 0.01f, -1,
                    "추가 공격력 증가", "Additional power",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                list.Add(
                    new Passive("공격력 증가 - 에메랄드", Stat.Type.Pow,
                    Money.Type.Emerald, 10, 0.21f,
                    ValType.Percent, 0, 0.01f, -1,
                    "추가 공격력 증가", "Additional power",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                list.Add(
                    new Passive("체력 증가", Stat.Type.Hp,
                    Money.Type.Gold, 10, 0.2f,
                    ValType.Multiply, 100, 0.01f, -1,
                    "체력 증가", "HP",
                    "[v0] -> [v1]", "[v0] -> [v1]"));

                list.Add(
                    new Passive("체력 증가 - 루비", Stat.Type.Hp,
                    Money.Type.Ruby, 10, 0.3f,
                    ValType.Percent, 0, 0.01f, -1,
                    "추가 체력 증가", "Additional HP",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                list.Add(
                    new Passive("체력 증가 - 에메랄드", Stat.Type.Hp,
                    Money.Type.Emerald, 10, 0.3f,
                    ValType.Percent, 0, 0.01f, -1,
                     "추가 체력 증가", "Additional HP",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                list.Add(
                    new Passive("골드 획득량 증가", Stat.Type.Gold,
                    Money.Type.Gold, 10, 0.5f,
                    ValType.Multiply, 10, 0.01f, -1,
                    "골드 획득량 증가", "Gold",
                    "[v0] -> [v1]", "[v0] -> [v1]"));

                list.Add(
                    new Passive("골드 획득량 증가 - 루비", Stat.Type.Gold,
                    Money.Type.Ruby, 10, 0.5f,
                    ValType.Percent, 0, 0.01f, -1,
                    "추가 골드 획득량 증가", "Additional gold",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                // Crit chance rises 0.1% per level and is capped at 0.5; with valI 0, val = 0.001
                // × (lv - 1) reaches 0.5 at level 501.
                list.Add(
                    new Passive("크리티컬 찬스 증가", Stat.Type.CriChance,
                    Money.Type.Gold, 30, 0.5f,
                    ValType.Percent, 0, 0.001f, 0.5f,
                    "크리티컬 찬스 증가", "Critical chance",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                list.Add(
                    new Passive("크리티컬 찬스 증가 - 루비", Stat.Type.CriChance,
                    Money.Type.Ruby, 20, 0.5f,
                    ValType.PercentAdd, 0, 0.001f, 0.3f,
                    "추가 크리티컬 찬스 증가", "Additional critical chance",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                // Crit damage starts at 0.2, shown as 20% at level 1.
                list.Add(
                    new Passive("크리티컬 데미지 증가", Stat.Type.CriRate,
                    Money.Type.Gold, 10, 0.15f,
                    ValType.Percent, 0.2f, 0.01f, -1,
                    "크리티컬 데미지 증가", "Critical damage",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                list.Add(
                    new Passive("크리티컬 데미지 증가 - 루비", Stat.Type.CriRate,
                    Money.Type.Ruby, 10, 0.1f,
                    ValType.PercentAdd, 0, 0.01f, -1,
                    "추가 크리티컬 데미지 증가", "Additional critical damage",
                    "[v0]% -> [v1]%", "[v0]% -> [v1]%"));

                all = list;
            }
            public Passive(string id, Stat.Type _stat, Money.Type _priceType, float _priceI, float _priceMuti, ValType _valType, float _valI, float _valFactor, float _maxVal, string titleKo, string titleEn, string descKo, string descEn)
            {
                s = new S();
                s.id = id;
                
                statType = _stat;
                priceType = _priceType;
                priceI = _priceI;
                priceMuti = _priceMuti;

                valType = _valType;
                valI = _valI;
                valFactor = _valFactor;
                maxVal = _maxVal;

                title = JLang.Get(titleKo, titleEn);
                desc = JLang.Get(descKo, descEn);
                descI = desc;
                // Called even outside play mode, because this ApplyLv does not touch User.ins.
                ApplyLv(1);
            }

            public override void ApplyLv(float _lv)
            {
                base.ApplyLv(_lv);

                s.lv = _lv;

                // The cap applies only when maxVal is positive, so the -1 entries never report it
                // reached.
                isMaxValReached = maxVal > 0 && maxVal <= val;
            }
            public override Sprite Icon()
            {
                if (icon == null)
                    icon = Resources.Load<Sprite>("IconsSkill/" + s.id);
                return icon;
            }


            [Serializable]
            public class S
            {
                [HorizontalGroup("H"), ValueDropdown("GetIds"), HideLabel]
                public string id;
                [NonSerialized]
                public Passive ins;
                [HorizontalGroup("H"), LabelWidth(30)]
                public float lv = 1;

                public static List<string> GetIds()
                {
                    var list = new List<string>();
                    for (int i = 0; i < all.Count; i++)
                        list.Add(all[i].s.id);
                    return list;
                }

                /// <summary>
                /// The clone keeps the s reference copied from the template; Find returns null for
                /// an unknown id, and Clone then throws.
                /// </summary>
                public void Init(float _lv)
                {
                    this.lv = _lv;
                    this.ins = (Passive)Passive.all.Find(x => x.s.id == id).Clone();
                    this.ins.ApplyLv(lv);
                }
            }
        }
    }

    public class Craft
    {
        /// <summary>
        /// Timed automatic craft action whose level shortens its interval; isOpen follows the saved
        /// craft-active levels.
        /// </summary>
        public class Active : Skill
        {
            public S s;

            public string requireId;
            public bool isOpen;
            public float requireSkillLv;

            /// <summary>
            /// Set true in the constructor for Magnet and AutoMakeB, and false for the two mining
            /// skills.
            /// </summary>
            public bool isAutoUse;
            /// <summary>
            /// Holds the result of the last GM.ins.UseCraftSkill call.
            /// </summary>
            public bool isEnabled = true;


            public float coolTime = 100;

            public static List<Active> all;
            static Active()
            {
                var list = new List<Active>();
                // Magnet has an empty requireId and level 0; the remaining entries each require
                // the previous one at level 5.
                list.Add(
                    new Active(Id.Magnet,
                                string.Empty, 0, true,
                                Money.Type.Ruby, 10, 0.1f,
                                ValType.Add, 10, -0.1f,
                                "자석", "Magnet",
                                "일정 시간마다 부메랑을 자동으로 합친다.\n[v0]초 -> [v1]초", "Merge boomerang automatically.\n[v0]s -> [v1]s"));
                list.Add(
                    new Active(Id.AutoMakeB,
                                Id.Magnet, 5, true,
                                Money.Type.Ruby, 10, 0.1f,
                                ValType.Add, 10, -0.1f,
                                "자동제작", "Auto craft",
                                "일정 시간마다 부메랑을 자동으로 생성한다.\n[v0]초 -> [v1]초", "Craft boomerang automatically\n[v0]s -> [v1]s"));
                list.Add(
                    new Active(Id.Ruby,
                                Id.AutoMakeB, 5, false,
                                Money.Type.Ruby, 10, 0.1f,
                                ValType.Add, 10, -0.1f,
                                "루비 채굴", "Ruby mining",
                                "일정시간 마다 루비를 자동으로 1개 채굴.\n[v0]초 -> [v1]초", "Mining a ruby\n[v0]s -> [v1]s"));
                list.Add(
                    new Active(Id.Emerald,
                                Id.Ruby, 5, false,
                                Money.Type.Ruby, 10, 0.1f,
                                ValType.Add, 10, -0.1f,
                                "에메랄드 체굴", "Emerald mining",
                                "일정시간 마다 에메랄드를 자동으로 1개 채굴.\n[v0]초 -> [v1]초", "Mining a emerald\n[v0]s -> [v1]s"));
                all = list;
            }


            public Active(string id, string _requireId, float _requireLv, bool _isAutoUse, Money.Type _priceType, float _priceI, float _priceMuti, ValType _valType, float _valI, float _valFactor, string titleKo, string titleEn, string descKo, string descEn)
            {
                s = new S();

                s.id = id;

                this.isAutoUse = _isAutoUse;
                priceType = _priceType;
                priceI = _priceI;
                priceMuti = _priceMuti;

                valType = _valType;
                valI = _valI;
                valFactor = _valFactor;

                title = JLang.Get(titleKo, titleEn);
                desc = JLang.Get(descKo, descEn);
                descI = desc;

                requireId = _requireId;
                requireSkillLv = _requireLv;

                // Skipped outside play mode for the same reason as in Battle.Active: ApplyLv reads
                // User.ins.
                if (Application.isPlaying)
                    ApplyLv(1);
            }

            public override void ApplyLv(float _lv)
            {
                base.ApplyLv(_lv);

                s.lv = _lv;
                // The Add formula gives the interval: 10 s at level 1, minus 0.1 s per level, so 9
                // s at level 11. Nothing here stops it at zero.
                coolTime = val;

                isOpen = true;

                var skillLv = User.ins.s.skillCraftASs.Find(x => x.id == requireId);
                if (skillLv != null)
                    isOpen = skillLv.lv >= requireSkillLv;
            }
           
            /// <summary>
            /// SetNextTime runs after the call whatever UseCraftSkill returns, so a failed use
            /// still waits a full cooldown.
            /// </summary>
            public void Use()
            {
                isEnabled = GM.ins.UseCraftSkill(this);
                SetNextTime();
            }

            /// <summary>
            /// Uses the coolTime from the most recent ApplyLv, so call ApplyLv before this after a
            /// level change.
            /// </summary>
            public void SetNextTime()
            {
                s.nextUseTime = DateTime.Now.AddSeconds(coolTime);
            }

            public override Sprite Icon()
            {
                // Loaded on each call without caching.
                return Resources.Load<Sprite>("IconsSkill/" + s.id);
            }

            public class Id
            {
                public const string Magnet = "자석";
                public const string AutoMakeB = "자동제작";
                public const string Ruby = "루비채굴";
                public const string Emerald = "에메랄드체굴";
            }

            [Serializable]
            public class S
            {
                [HorizontalGroup("H"), ValueDropdown("GetIds"), HideLabel]
                public string id;
                public DateTime nextUseTime;
                [NonSerialized]
                public Active ins;

                [HorizontalGroup("H"), LabelWidth(30)]
                public float lv = 1;

                public static List<string> GetIds()
                {
                    var list = new List<string>();
                    for (int i = 0; i < all.Count; i++)
                        list.Add(all[i].s.id);
                    return list;
                }

                public void Init(float _lv)
                {
                    this.lv = _lv;
                    this.ins = (Active)Active.all.Find(x => x.s.id == id).Clone();
                    this.ins.s = this;
                    this.ins.ApplyLv(lv);
                }
            }
        }

        /// <summary>
        /// Craft-side stat bonus; the BUpChance entries also form a prerequisite chain, and
        /// bUpChanceIdx tells them apart.
        /// </summary>
        public class Passive : Skill
        {
            public S s;
            public string requireId;
            public float requireSkillLv;
            public Stat.Type statType;

            /// <summary>
            /// 0 for the non-BUpChance entries and 1 to 8 for the crafting tiers, matching the
            /// order of their prerequisite chain.
            /// </summary>
            public int bUpChanceIdx;

            public bool isOpen;

            public static List<Passive> all;
            static Passive()
            {
                var list = new List<Passive>();
                // Adds 1 per level from 5 and is capped at 20, which val reaches at level 16.
                list.Add(
                    new Passive("보유개수증가", string.Empty, 0,
                    Money.Type.Gold, 200, 2,
                    ValType.Add, 5, 1, 20,
                    Stat.Type.MaxBCnt, 0,
                    "부메랑 보유개수 증가", "Max boomerang",
                    "[v0]개 -> [v1]개", "[v0]ea -> [v1]ea"));

                // Negative step: the interval drops 0.1 s per level from 10, and at level 71 val =
                // 10 - 0.1 × 70 = 3 meets the cap.
                list.Add(
                    new Passive("제작시간감소", string.Empty, 0,
                    Money.Type.Gold, 200, 2,
                    ValType.Add, 10, -0.1f, 3,
                    Stat.Type.BCraftInterval, 0,
                    "부메랑 제작시간 감소", "Crafting duration",
                    "[v0]초 -> [v1]초", "[v0]s -> [v1]s"));

                list.Add(
                    new Passive("제작최대치증가", string.Empty, 0,
                        Money.Type.Gold, 200, 2,
                        ValType.Add, 5, 1, 50,
                        Stat.Type.MaxCraftBCnt, 0,
                        "부메랑 제작최대치 증가", "Max Crafting",
                        "[v0]개 -> [v1]개", "[v0]ea -> [v1]ea"));

                // Tier chances start at 0% and rise 0.05% per level toward a 0.9 cap; each later
                // tier requires the previous tier at level 5.
                list.Add(
                    new Passive("부메랑 제작술 1단계", string.Empty, 0,
                        Money.Type.Ruby, 10, 0.1f,
                        ValType.Percent, 0, 0.0005f, 0.9f,
                        Stat.Type.BUpChance, 1,
                        "부메랑 제작술 1단계", "Crafitng lv1",
                        "부메랑 제작시 2단계 부메랑을 제작합니다.\n확률:[v0]% -> [v1]%",
                        "Add Lv2 boomerang\nChance:[v0]% -> [v1]%"));

                list.Add(
                    new Passive("부메랑 제작술 2단계", "부메랑 제작술 1단계", 5,
                                Money.Type.Ruby, 15, 0.1f,
                                ValType.Percent, 0, 0.0005f, 0.9f,
                                Stat.Type.BUpChance, 2,
                                "부메랑 제작술 2단계", "Crafitng lv2",
                                "부메랑 제작시 3단계 부메랑을 제작합니다.\n확률:[v0]% -> [v1]%",
                                "Add Lv3 boomerang\nChance:[v0]% -> [v1]%"));

                list.Add(
                    new Passive("부메랑 제작술 3단계", "부메랑 제작술 2단계", 5,
                                Money.Type.Ruby, 20, 0.1f,
                                ValType.Percent, 0, 0.0005f, 0.9f,
                                Stat.Type.BUpChance, 3,
                                "부메랑 제작술 3단계", "Crafitng lv3",
                                "부메랑 제작시 4단계 부메랑을 제작합니다.\n확률:[v0]% -> [v1]%",
                                "Add Lv4 boomerang\nChance:[v0]% -> [v1]%"));

                list.Add(
                    new Passive("부메랑 제작술 4단계", "부메랑 제작술 3단계", 5,
                                Money.Type.Ruby, 25, 0.1f,
                                ValType.Percent, 0, 0.0005f, 0.9f,
                                Stat.Type.BUpChance, 4,
                                "부메랑 제작술 4단계", "Crafitng lv4",
                                "부메랑 제작시 5단계 부메랑을 제작합니다.\n확률:[v0]% -> [v1]%",
                                "Add Lv5 boomerang\nChance:[v0]% -> [v1]%"));

                list.Add(
                    new Passive("부메랑 제작술 5단계", "부메랑 제작술 4단계", 5,
                                Money.Type.Ruby, 30, 0.1f,
                                ValType.Percent, 0, 0.0005f, 0.9f,
                                Stat.Type.BUpChance, 5,
                                "부메랑 제작술 5단계", "Crafitng lv5",
                                "부메랑 제작시 6단계 부메랑을 제작합니다.\n확률:[v0]% -> [v1]%",
                                "Add Lv6 boomerang\nChance:[v0]% -> [v1]%"));

                list.Add(
                    new Passive("부메랑 제작술 6단계", "부메랑 제작술 5단계", 5,
                                Money.Type.Ruby, 35, 0.1f,
                                ValType.Percent, 0, 0.0005f, 0.9f,
                                Stat.Type.BUpChance, 6,
                                "부메랑 제작술 6단계", "Crafitng lv6",
                                "부메랑 제작시 7단계 부메랑을 제작합니다.\n확률:[v0]% -> [v1]%",
                                "Add Lv7 boomerang\nChance:[v0]% -> [v1]%"));

                list.Add(
                    new Passive("부메랑 제작술 7단계", "부메랑 제작술 6단계", 5,
                                Money.Type.Ruby, 40, 0.1f,
                                ValType.Percent, 0, 0.0005f, 0.9f,
                                Stat.Type.BUpChance, 7,
                                "부메랑 제작술 7단계", "Crafitng lv7",
                                "부메랑 제작시 8단계 부메랑을 제작합니다.\n확률:[v0]% -> [v1]%",
                                "Add Lv8 boomerang\nChance:[v0]% -> [v1]%"));

                list.Add(
                    new Passive("부메랑 제작술 8단계", "부메랑 제작술 7단계", 5,
                                Money.Type.Ruby, 45, 0.1f,
                                ValType.Percent, 0, 0.0005f, 0.9f,
                                Stat.Type.BUpChance, 8,
                                "부메랑 제작술 8단계", "Crafitng lv8",
                                "부메랑 제작시 9단계 부메랑을 제작합니다.\n확률:[v0]% -> [v1]%",
                                "Add Lv9 boomerang\nChance:[v0]% -> [v1]%"));


                all = list;
            }

            public Passive(string id, string _requireId, float _requireLv, Money.Type _priceType, float _priceI, float _priceMuti, ValType _valType, float _valI, float _valFactor, float _maxVal, Stat.Type _statType, int _bUpChanceIdx, string titleKo, string titleEn, string descKo, string descEn)
            {
                s = new S();
                s.id = id;

                priceType = _priceType;
                priceI = _priceI;
                priceMuti = _priceMuti;

                valType = _valType;
                valI = _valI;
                valFactor = _valFactor;
                maxVal = _maxVal;

                statType = _statType;
                bUpChanceIdx = _bUpChanceIdx;

                title = JLang.Get(titleKo, titleEn);
                desc = JLang.Get(descKo, descEn);
                descI = desc;

                this.requireId = _requireId;
                this.requireSkillLv = _requireLv;

                if (Application.isPlaying)
                    ApplyLv(1);
            }

            public override void ApplyLv(float _lv)
            {
                base.ApplyLv(_lv);

                s.lv = _lv;
                isOpen = true;

                // For rising values the cap needs a positive maxVal, as in Battle.Passive.
                if(valFactor > 0) isMaxValReached = maxVal > 0 && val >= maxVal;
                else isMaxValReached = val <= maxVal;

                // Same open rule as the actives, against the saved craft-passive list: a missing
                // requireId record leaves isOpen true.
                var skillLv = User.ins.s.skillCraftPSs.Find(x => x.id == requireId);
                if (skillLv != null)
                    isOpen = skillLv.lv >= requireSkillLv;
            }


            public override Sprite Icon()
            {
                return Resources.Load<Sprite>("IconsSkill/" + s.id);
            }

            [Serializable]
            public class S
            {
                [HorizontalGroup("H"), ValueDropdown("GetIds"), HideLabel]
                public string id;
                [NonSerialized]
                public Passive ins;

                [HorizontalGroup("H"), LabelWidth(30)]
                public float lv = 1;

                public static List<string> GetIds()
                {
                    var list = new List<string>();
                    for (int i = 0; i < all.Count; i++)
                        list.Add(all[i].s.id);
                    return list;
                }

                public void Init(float _lv)
                {
                    this.lv = _lv;
                    this.ins = (Passive)Passive.all.Find(x => x.s.id == id).Clone();
                    this.ins.ApplyLv(lv);
                }
            }
        }

        /// <summary>
        /// Special effect attached to a boomerang; val, chance and duraiton come from a fixed table
        /// keyed by id in Init, not from the level formulas.
        /// </summary>
        public class Enchant : Skill
        {
            public S s;

            public int bIdx;
            public float chance;
            /// <summary>
            /// Effect length in seconds, set per id in Init.
            /// </summary>
            public float duraiton;

            public static List<Enchant> all;
            /// <summary>
            /// One template per Id value in enum order; None carries only a description and has no
            /// effect values.
            /// </summary>
            static Enchant()
            {
                var list = new List<Enchant>();
                list.Add(new Enchant(Id.None,
                                        Money.Type.Ruby, 10, 0.1f,
                                        "특수능력 없음", "No enchant"));
                list.Add(new Enchant(Id.KnockBack,
                                        Money.Type.Ruby, 10, 0.1f,
                                        "넉백 [v]% 증가.\n발동확률 : [c]%", "Add knockboack [v]%.\nChance : [c]%"));
                list.Add(new Enchant(Id.Stun,
                                        Money.Type.Ruby, 10, 0.1f,
                                        "[d]초간 스턴.\n발동확률 : [c]%", "Stun fo [d]s\nChance : [c]%"));
                list.Add(new Enchant(Id.RegenHp,
                                        Money.Type.Ruby, 10, 0.1f,
                                        "플레이어 HP [v] %회복.\n발동확률 : [c]%", "Hp regen [v]%.\nChance : [c]%"));
                list.Add(new Enchant(Id.Pow30up,
                                        Money.Type.Ruby, 10, 0.1f,
                                        "기본 공격력 [v]% 상승.\n발동확률 : [c]%", "Add damage [v]%\nChance : [c]%"));
                list.Add(new Enchant(Id.CriChance50up,
                                        Money.Type.Ruby, 10, 0.1f,
                                        "크리티컬확률 [v]% 상승.\n발동확률 : [c]%", "Add critical chance [v]%.\nChance : [c]%"));
                all = list;
            }

        

            /// <summary>
            /// Sets no valType, valI or valFactor, so the ApplyLv call below mainly fixes cost at
            /// priceI.
            /// </summary>
            public Enchant(Id id,
                Money.Type _priceType, float _priceI, float _priceMuti,
                string descKo, string descEn)
            {
                s = new S();
                s.id = id;
                
                priceType = _priceType;
                priceI = _priceI;
                priceMuti = _priceMuti;
                desc = JLang.Get(descKo, descEn);
                descI = desc;

                if (Application.isPlaying)
                    ApplyLv(1);
            }

            /// <summary>
            /// Must run after cloning. It takes the title from the boomerang at bIdx in
            /// Boomerang.Info.all, which must be a valid index.
            /// </summary>
            public void Init(int _bIdx)
            {
                this.bIdx = _bIdx;
                this.title = Boomerang.Info.all[bIdx].name;

                // Id.None matches no case, so its val, chance and duraiton keep whatever the
                // cloned template held.
                switch(s.id)
                {
                    case Id.KnockBack:
                        val = 0.6f;
                        chance = 0.1f;
                        duraiton = 1;
                        Debug.Log(duraiton);
                        break;
                    case Id.Stun:
                        val = 0.5f;
                        chance = 0.1f;
                        duraiton = 3;
                        break;
                    case Id.RegenHp:
                        val = 0.10f;
                        chance = 0.1f;
                        duraiton = 1;
                        break;
                    case Id.Pow30up:
                        val = 0.30f;
                        chance = 0.1f;
                        duraiton = 1;
                        break;
                    case Id.CriChance50up:
                        val = 0.5f;
                        chance = 0.1f;
                        duraiton = 1;
                        break;
                }


                // Picks the text format by valType: Percent shows val × 100 and leaves any [d] in
                // place, while Add and every other type show the raw val and the duration. In
                // every case chance is shown × 100, so 0.1 becomes 10.
                switch (valType)
                {
                    case ValType.Add:
                        desc = descI.Replace("[v]", val.ToString()).Replace("[c]", (chance * 100).ToString()).Replace("[d]", duraiton.ToString());
                        break;
                    case ValType.Percent:
                        desc = descI.Replace("[v]", (val * 100).ToString()).Replace("[c]", (chance * 100).ToString());
                        break;
                    default:
                        desc = descI.Replace("[v]", (val).ToString()).Replace("[c]", (chance * 100).ToString()).Replace("[d]", duraiton.ToString());
                        break;
                }
            }

            /// <summary>
            /// The enchant has no icon of its own and shows the icon of the boomerang at bIdx.
            /// </summary>
            public override Sprite Icon()
            {
                return Boomerang.Info.all[bIdx].icon;
            }


            /// <summary>
            /// Unlike the string ids elsewhere, enchant ids are an enum, so saved data stores their
            /// numeric value.
            /// </summary>
            public enum Id
            {
                None = 0,
                KnockBack,
                Stun,
                RegenHp,
                Pow30up,
                CriChance50up
            }


            /// <summary>
            /// Saved enchant record; ins is NonSerialized and is rebuilt by Init for a given
            /// boomerang index.
            /// </summary>
            [Serializable]
            public class S
            {
                [HorizontalGroup("H"), HideLabel]
                public Id id;
                [NonSerialized]
                public Enchant ins;
             
                /// <summary>
                /// Clones the template, rebinds its s to this record so the clone no longer points
                /// at the template's S, and then fills in the per-id values and text.
                /// </summary>
                public void Init(int _bIdx)
                {
                    this.ins = (Enchant)Enchant.all.Find(x => x.s.id == id).Clone();
                    this.ins.s = this;
                    this.ins.Init(_bIdx);
                }

                /// <summary>
                /// The shallow copy would share ins with the original, so Init gives the copy a
                /// fresh Enchant bound to itself and to _bIdx.
                /// </summary>
                public S Clone(int _bIdx)
                {
                    var newS = (S)MemberwiseClone();
                    newS.Init(_bIdx);
                    return newS;
                }
            }
        }

    }
}
