/*
 * Runs the game loop as a scene-wide singleton: it starts play from the saved user state, spawns
 * and clears creatures per stage or raid, and turns pointer input into boomerang drag-and-drop,
 * aim-arrow rotation or costume-camera orbit. Stage progress lives in User.ins.s.curStage;
 * ChangeStage turns it into a background index, a stage label and a restart of the spawn
 * coroutine. Creature deaths come back through OnCreatureDie, which pays out gold and, once
 * nothing is left to spawn or alive, advances the stage. A separate coroutine refills the
 * craftable-boomerang counter over time. Bottom-panel toggles switch cameras and tween the main
 * camera between two fixed poses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.Random;

/// <summary>
/// Other objects reach this component through the static ins set in Awake. The field
/// leftCreatureCnt and the creatures list are shared by the stage spawner, the raid spawner and
/// OnCreatureDie, so only one spawner should run at a time.
/// </summary>
public class GM : SerializedMonoBehaviour, IUiToggleGroup
{
    /// <summary>
    /// Assigned in Awake, so it is null for any caller that runs before this object has woken.
    /// </summary>
    public static GM ins;

    [FoldoutGroup("UI")]
    [SerializeField] private RectTransform rt_stageClear;
    [FoldoutGroup("UI")]
    [SerializeField] private Text txt_curCraftBCnt;
    [FoldoutGroup("UI")]
    [SerializeField] private Text txt_maxCraftBCnt;
    [FoldoutGroup("UI")]
    [SerializeField] private Text txt_exsitBCtn;
    [FoldoutGroup("UI")]
    [SerializeField] private Text txt_stage;
    [FoldoutGroup("UI")]
    [SerializeField] private Text txt_stageResult;
    [FoldoutGroup("UI")]
    [SerializeField] private Image img_progress;
    [FoldoutGroup("UI")]
    [SerializeField] private Image img_screen;
    [FoldoutGroup("UI")]
    [SerializeField] private UiCharacterInfo uiCharacterInfo;
    [FoldoutGroup("UI")]
    [SerializeField] private UiCharacterInfo uiCreatureInfo;
    [FoldoutGroup("UI")]
    [SerializeField] private List<UiBottomPanel> uiBtmPns;
    [FoldoutGroup("UI")]
    [SerializeField] private List<UiSkillBtnBattle> battleSkillBtns;
    [FoldoutGroup("UI")]
    [SerializeField] private List<UiSkillBtnCraft> craftSkillBtns;
    [FoldoutGroup("UI")]
    [SerializeField] private Dictionary<Money.Type, UiMoney> uiMoneys;

    [FoldoutGroup("Ref")]
    [SerializeField] private Camera cam;
    [FoldoutGroup("Ref")]
    [SerializeField] private Camera uiCam;
    [FoldoutGroup("Ref")]
    [SerializeField] private Camera costumeCam;
    [FoldoutGroup("Ref")]
    public Character character;
    [FoldoutGroup("Ref")]
    public Transform forgeRoot;
    [FoldoutGroup("Ref")]
    public Transform boomerangQRoot;
    [FoldoutGroup("Ref")]
    public Transform bDirArrow;
    [FoldoutGroup("Ref")]
    public UiAboveGoldBurst uiGoldBurst;
    [FoldoutGroup("Ref")]
    [SerializeField] private AudioClip aClip_skill;
    [FoldoutGroup("Ref")]
    [SerializeField] private AudioClip aClip_normalBgm;
    [FoldoutGroup("Ref")]
    [SerializeField] private AudioClip aClip_raidBgm;

    /// <summary>
    /// True while a bottom panel or the make-boomerang view is open; OnToggleOn and OnToggleOff use
    /// it to run the camera tween only on an open/close change.
    /// </summary>
    [HideInInspector] public bool isUiOn;
    /// <summary>
    /// Starts true, so from the first frame a drag moves held boomerangs instead of turning the aim
    /// arrow. Only ShowUiMakeB and HideUiMakeB change it.
    /// </summary>
    [HideInInspector] public bool isUiMakeBOn = true;
    [HideInInspector] public bool isOnRaid;
    [HideInInspector] public bool isOnCustume;
    [HideInInspector] public int raidIdx;
    public List<Boomerang> boomerangQ;
    /// <summary>
    /// Non-null only between a press that hit a boomerang and the matching release; Update uses it
    /// as the "currently dragging" flag.
    /// </summary>
    [HideInInspector] public Rigidbody boomerangRg;
    [HideInInspector] public Boomerang boomerangToMerge;
    public List<Creature> creatures;
    [HideInInspector] public Transform camTr;
    [HideInInspector] public Transform uiCamTr;
    [HideInInspector] public Transform costumeCamTr;

    /// <summary>
    /// Fill fraction of the next crafted boomerang, from 0 up to at least 1. It is a field, so
    /// restarting IEnum_addBCnt keeps partial progress.
    /// </summary>
    private float makeBProgress;
    private float lookAngX;
    private float lookAngY;
    /// <summary>
    /// Aim yaw in degrees, kept within -70..70 by Update.
    /// </summary>
    private float bDirAngY;
    /// <summary>
    /// Creatures still to be spawned in the current stage or raid; a clear needs this at 0 and the
    /// creatures list empty.
    /// </summary>
    private int leftCreatureCnt;
    private int chapter;
    private int tglIdx;
    /// <summary>
    /// Starts at 0, so the first ChangeStage reports a chapter change only when the saved stage is
    /// past the first background.
    /// </summary>
    private int lastBgIdx;
    private bool useMouse;
    private AudioSource aSource;
    private Coroutine co_raid;

    public List<Skill.Battle.Active> curBattleSkillAs = new List<Skill.Battle.Active>();

    public UiToggleGroup btmTglGroup;

    private void Awake()
    {
        // Scales the render resolution to 90% of the current screen size and forces full screen.
        Screen.SetResolution((int) (Screen.width * 0.9f), (int) (Screen.height * 0.9f), true);

        ins = this;
        camTr = cam.transform;
        uiCamTr = uiCam.transform;
        costumeCamTr = costumeCam.transform;

        // Matches the "UI closed" end pose that OnToggleUI tweens back to.
        boomerangQRoot.position = new Vector3(-1.93f, 4.89f, -2.18f);
        boomerangQRoot.eulerAngles = new Vector3(0f, 0f, 0f);

        costumeCam.gameObject.SetActive(false);
        cam.gameObject.SetActive(true);

        // Mouse input is used only in the Windows editor. Every other platform, other editors
        // included, takes the touch branch in Update.
        useMouse = Application.platform == RuntimePlatform.WindowsEditor;

        aSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        foreach (var uiMoney in uiMoneys)
        {
            // Fills each money label from the saved balance, formatted with thousands separators
            // (N0).
            uiMoney.Value.UpdateUi(User.ins.s.moneys[uiMoney.Key].ToString("N0"));
        }

        OnGameStart();

        // Started by name, so the string must match the coroutine's method name exactly.
        StartCoroutine("Ienum_updatePlayTime");
    }

    private IEnumerator IEnum_spawnCreatures()
    {
        ScrollManager.ins.velZ = 7;
        yield return new WaitForSeconds(3f);
        ScrollManager.ins.velZ = 5;

        int stage = User.ins.s.curStage;

        // Total creatures for the stage come from its tens digit. Stage 25 gives 2*3=6; stage 5
        // gives 0 and is raised to the minimum 5; stage 120 gives 36 and is capped at 30.
        int totalCratureCnt = Mathf.Clamp(stage / 10 * 3, 5, 30);
        // Cap on creatures alive at once, again from the tens digit. Stage 25 gives 2, which is
        // raised to 3.
        int maxCreatureCnt = Mathf.Clamp(stage / 10, 3, 10);
        float creatureGenInterval = 0.3f;

        leftCreatureCnt = totalCratureCnt;

        yield return new WaitForSeconds(Range(0f, 2f));

        while (true)
        {
            // Spawns at most one creature per tick, and only while some remain and the live count
            // is under the cap. The live count is read from the creatures list, which
            // OnCreatureDie shrinks.
            if (leftCreatureCnt > 0 &&
                creatures.Count < maxCreatureCnt)
            {
                Vector3 pos = new Vector3(Range(-5f, 5f), 0, 30);
                Quaternion rot = Quaternion.Euler(0f, 180, 0);

                Creature prefab = ScrollManager.ins.GetCreaturePrefab(User.ins.s.curStage);

                Creature creature = PoolManager.ins.GetObjectFromPool(prefab.tr, pos, rot).GetComponent<Creature>();

                leftCreatureCnt--;
            }

            // The loop never ends by itself; ChangeStage and StartRaid stop it by name.
            yield return new WaitForSeconds(creatureGenInterval * Range(0.5f, 2f));
        }
    }

    private IEnumerator Ienum_updatePlayTime()
    {
        // Only the first quest whose record type is Time is used.
        Quest.S timeQuestS = User.ins.s.quests.Find(x => x.recordType == Record.Type.Time);

        yield return new WaitForSeconds(1f);

        while (true)
        {
            float playTime = User.ins.GetRecordV(Record.Type.Time);

            // Adds one second per loop while the record is at or below the quest target. With a
            // target of 60 the record stops at 61.
            if (playTime <= timeQuestS.targetVal)
            {
                User.ins.SetRecord(Record.Type.Time, playTime + 1f);
            }

            yield return new WaitForSeconds(1f);
        }
    }

    private void Update()
    {
        float dt = Time.deltaTime;

        // 캐릭터 모델링 회전
        if (isOnCustume)
        {
            bool isDrag = false;
            float axisX = 0f;
            float axisY = 0f;
            if (useMouse)
            {
                if (Input.GetMouseButton(0) == true && EventSystem.current.IsPointerOverGameObject() == false)
                {
                    isDrag = true;
                    axisX = Input.GetAxis("Mouse X");
                    axisY = Input.GetAxis("Mouse Y");
                    // Mouse deltas are scaled by frame time and 300, while touch deltas below are
                    // in pixels and scaled by 0.7, so the two paths have different sensitivities.
                    lookAngY += axisX * dt * 300;
                    lookAngX += axisY * dt * 300;
                }
            }
            else // mobile
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.touches[0];
                    switch (touch.phase)
                    {
                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:
                            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId) == false)
                            {
                                isDrag = true;
                                axisX = touch.deltaPosition.x;
                                axisY = touch.deltaPosition.y;
                                lookAngY += axisX * 0.7f;
                                lookAngX += axisY * 0.7f;
                            }

                            break;
                        default:
                            axisX = 0f;
                            axisY = 0f;
                            break;
                    }
                }
            }
            
            if (isDrag)
            {
                Vector3 targetPos = character.tr.position + Vector3.up * -0.75f;
                // Pitch is kept between -70 and -10 degrees so the orbit never passes under or
                // straight over the model.
                lookAngX = Mathf.Clamp(lookAngX, -70f, -10);
                // Puts the camera 9 units away from a point 0.75 below the character, rotated by
                // the orbit angles inside the character's own frame, so it follows the character's
                // facing.
                costumeCamTr.position = targetPos + character.tr.rotation * Quaternion.Euler(lookAngX, lookAngY, 0f) * new Vector3(0, 0, 9);
                costumeCamTr.rotation = Quaternion.LookRotation(targetPos - costumeCamTr.position);
            }
        }
        // 게임플레이
        else
        {
            bool isDown = false;
            bool isDrag = false;
            bool isUp = false;
            // Defaults to true, so with no touch at all nothing below runs unless a boomerang
            // release is pending.
            bool isOverUi = true;
            Vector3 posInput = Vector3.zero;
            float posX = 0f;

            if (useMouse)
            {
                posInput = Input.mousePosition;
                posX = Input.GetAxis("Mouse X");
                isOverUi = EventSystem.current.IsPointerOverGameObject();
                if (Input.GetMouseButtonDown(0))
                {
                    isDown = true;
                }

                if (Input.GetMouseButton(0))
                {
                    isDrag = true;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    isUp = true;
                }
            }
            else // mobile
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.touches[0];
                    posInput = touch.position;
                    // Scales touch pixel delta toward mouse-axis size; a 10-pixel swipe gives 0.4,
                    // which turns the aim by 2 degrees below.
                    posX = touch.deltaPosition.x * 0.04f;
                    isOverUi = EventSystem.current.IsPointerOverGameObject(touch.fingerId);

                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            isDown = true;
                            break;
                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:
                            isDrag = true;
                            break;
                        case TouchPhase.Ended:
                        case TouchPhase.Canceled:
                            isUp = true;
                            break;
                    }
                }
            }

            // A held boomerang is released even when the touch ends over the UI.
            if (isOverUi == false || (isUp && boomerangRg))
            {
                if (isDown)
                {
                    Ray ray = uiCam.ScreenPointToRay(posInput);

                    // Layer mask 65536 is bit 16 alone; a hit there starts a drag. Without a
                    // Rigidbody on the hit object, boomerangRg stays null and no drag begins.
                    if (Physics.Raycast(ray, out RaycastHit hit, 100f, 65536))
                    {
                        boomerangRg = hit.transform.GetComponent<Rigidbody>();
                        boomerangToMerge = hit.transform.GetComponent<Boomerang>();

                        if (boomerangRg)
                        {
                            // While held, the boomerang is taken out of physics and shown 1.3
                            // times larger; the release branch undoes all three changes.
                            boomerangRg.useGravity = false;
                            boomerangRg.isKinematic = true;
                            boomerangRg.transform.localScale = Vector3.one * 1.3f;
                        }
                    }

                    ray = cam.ScreenPointToRay(posInput);

                    // A second ray from the main camera tests layer bit 11 (mask 2048) for a
                    // TreasureBox. It runs on the same press, so one press can both pick up a
                    // boomerang and open a box.
                    if (Physics.Raycast(ray, out hit, 100f, 2048))
                    {
                        TreasureBox tb = hit.transform.GetComponent<TreasureBox>();
                        tb.OnClick();
                    }
                }

                if (isDrag)
                {
                    if (isUiMakeBOn)
                    {
                        if (boomerangRg)
                        {
                            Ray ray = uiCam.ScreenPointToRay(posInput);

                            // Projects the pointer onto layer bit 17 (mask 131072) and keeps the
                            // held boomerang 2 units above that point.
                            if (Physics.Raycast(ray, out RaycastHit hit, 100f, 131072))
                            {
                                boomerangRg.position = hit.point + Vector3.up * 2f;
                            }
                        }
                    }
                    else // 게임플레이
                    {
                        // The aim arrow turns 5 degrees per unit of horizontal input and stops at
                        // ±70 degrees.
                        bDirAngY += posX * 5;
                        bDirAngY = Mathf.Clamp(bDirAngY, -70f, 70f);
                        bDirArrow.rotation = Quaternion.Euler(0f, bDirAngY, 0f);
                    }
                }

                if (isUp && boomerangRg)
                {
                    boomerangRg.useGravity = true;
                    boomerangRg.isKinematic = false;
                    boomerangRg.transform.localScale = Vector3.one;

                    // Casts 10 units straight down from the released boomerang against layer bits
                    // 15, 16 and 17 (mask 229376) and drops it onto the first surface hit. With no
                    // hit, it keeps the position where it was let go.
                    Ray ray = new Ray(boomerangToMerge.tr.position, Vector3.down);
                    if (Physics.Raycast(ray, out RaycastHit hit, 10f, 229376))
                    {
                        boomerangRg.position = hit.point + Vector3.up * 0f;
                    }

                    // Clearing the reference ends the drag; without this, the next drag frame
                    // would keep moving the released boomerang.
                    boomerangRg = null;
                }
            }
        }
    }

    public void OnGameStart()
    {
        // The character is rebuilt from the saved stat list before anything reads its HP in
        // ChangeStage.
        character.Init(new Character.S {statSs = User.ins.s.statSs});

        ScrollManager.ins.velZ = 3;

        for (int i = 0; i < User.ins.s.bSs.Count; i++)
        {
            var bS = User.ins.s.bSs[i];
            // Spawns scene objects for boomerangs already in the save. This overload does not add
            // to User.ins.s.bSs, so saved entries are not duplicated.
            AddNewBoomerang(bS);
        }

        OnUserStatChanged();
        UpdateSkillBtns();
        // First load passes false, so no screen flash or overlay plays even when the saved stage
        // starts a new background.
        ChangeStage(false);
    }

    private void OnStageSuccess()
    {
        User.ins.s.curStage++;
        // Keeps the MaxStage record as the highest stage reached, which caps the StageFwd buttons.
        User.ins.SetRecord(Record.Type.MaxStage, Mathf.Max(User.ins.s.curStage, User.ins.GetRecordV(Record.Type.MaxStage)));
        ChangeStage();
    }

    void ChangeStage(bool _showStageUi = true, bool _isFail = false, bool _showStageUiForce = false)
    {
        // Background index is the stage's tens digit wrapped over the background count. Stage 34
        // with 3 backgrounds gives 3 % 3 = 0.
        int bgIdx = Mathf.Max(0, (User.ins.s.curStage / 10) % ScrollManager.ins.units.Count);
        print(User.ins.s.curStage + "/" + ScrollManager.ins.units.Count + "/" + bgIdx);
        bool isChapterChanged = bgIdx != lastBgIdx;
        
        // The overlay shows on a background change unless the caller passes false, and a true
        // force flag overrides both.
        bool showStageUi = isChapterChanged;
        if (_showStageUi == false) showStageUi = false;
        if (_showStageUiForce) showStageUi = true;

        // With no overlay the tween lasts zero seconds, so the completion block still runs and
        // does the stage reset.
        float uiTransitionDuration = showStageUi ? 0.3f : 0f;
        Color targetcolor = _isFail ? new Color(1f, 0f, 0f, 0f) : new Color(0.7f, 0.9f, 0.9f, 0f);
        LeanTween.value(gameObject, (float t) =>
        {
            if (showStageUi)
                img_screen.color = new Color(targetcolor.r, targetcolor.g, targetcolor.b, t);

        }, 0f, 1f, uiTransitionDuration).setOnComplete(() =>
        {
            // Ends only if ReturnToPool removes the creature from creatures; otherwise the loop
            // would never finish.
            while (creatures.Count > 0)
            {
                creatures[0].ReturnToPool();
            }
            
            // Fade-out starts 0.05 s after the fade-in length and mirrors it back to transparent.
            if(showStageUi)
                LeanTween.value(gameObject, (float t) =>
                {
                    img_screen.color = new Color(targetcolor.r, targetcolor.g, targetcolor.b, t);

                }, 1f, 0f, uiTransitionDuration).setDelay(uiTransitionDuration + 0.05f);

            if(isChapterChanged)
                ScrollManager.ins.ChangeBg(bgIdx);
            
            // Each stage change refills the character's current HP to the user's HP stat.
            character.stats[Stat.Type.Hp].c = User.ins.stats[Stat.Type.Hp].c;
            OnCharacterUiInfoChanged(character);

            chapter = User.ins.s.curStage / 10 + 1;
            // Shows chapter-substage, both counted from 1: stage 27 becomes "3-8".
            txt_stage.text = $"{chapter}-{User.ins.s.curStage % 10 + 1}";
            LeanTween.scale(txt_stage.gameObject, Vector3.one * 1.5f, 0.4f).setEasePunch();

            // Restarting the spawner also resets leftCreatureCnt and gives the 3-second
            // fast-scroll intro again.
            StopCoroutine("IEnum_spawnCreatures");
            StartCoroutine("IEnum_spawnCreatures");
        });

        // Set right away, before the tween completes, so a second ChangeStage in the same
        // transition compares against the new index.
        lastBgIdx = bgIdx;
    }

    public void OnUserStatChanged()
    {
        // Restarts the craft-refill loop so it redraws its labels and reads the new stat values.
        StopCoroutine("IEnum_addBCnt");
        StartCoroutine("IEnum_addBCnt");

        OnCharacterUiInfoChanged(character);
    }

    public void OnBoomerangChnaged()
    {
        txt_exsitBCtn.text = $"{User.ins.s.bSs.Count}/{User.ins.stats[Stat.Type.MaxBCnt].c}";
        txt_curCraftBCnt.text = User.ins.s.curCraftBCnt.ToString();

        // When exactly one slot is left below the boomerang cap, the AutoMakeB craft skill is
        // scheduled and enabled again.
        if (User.ins.s.bSs.Count == User.ins.stats[Stat.Type.MaxBCnt].c - 1)
        {
            Skill.Craft.Active.S skillS = User.ins.s.skillCraftASs.Find(x => x.id == Skill.Craft.Active.Id.AutoMakeB);
            skillS.ins.SetNextTime();
            skillS.ins.isEnabled = true;
        }
    }

    public void OnCharacterUiInfoChanged(Character character)
    {
        uiCharacterInfo.UpdateUI(character);
    }

    public void OnLCharacterDie()
    {
        // During a raid, death only clears the flag; IEnum_raid sees it, leaves its loop and
        // reports the result from the character's HP.
        if (isOnRaid)
        {
            isOnRaid = false;
        }
        else
        {
            ShowStageResultUi(JLang.Get("스테이지 실패", "STAGE FAIL"));
            // Drops back to the start of the previous chapter. Stage 27 gives (2-1)*10 = 10; stage
            // 5 or 10 gives 0 or below, which is raised to 1.
            int b = Mathf.Max(0, User.ins.s.curStage / 10) - 1;

            User.ins.s.curStage = b * 10;
            User.ins.s.curStage = Mathf.Max(1, User.ins.s.curStage);

            ChangeStage(true, true);
        }
    }

    public void OnMoneyChanged(Money.Type type, float val)
    {
        uiMoneys[type].UpdateUi(val.ToString("N0"));
    }
    
    public void OnCreatureUiInfoChanged(Creature creature)
    {
        uiCreatureInfo.UpdateUI(creature);
    }

    public void OnCreatureDie(Creature creature)
    {
        creatures.Remove(creature);
        // Each of the three coins pays a third of the Gold stat when collected, so all three
        // together pay the full stat; a stat of 90 gives 30 per coin.
        float gold = User.ins.stats[Stat.Type.Gold].c / 3f;
        if (isOnRaid == false)
        {
            User.ins.SetRecord(Record.Type.MonsterKill, User.ins.GetRecordV(Record.Type.MonsterKill) + 1);
        }
        
        for (int i = 0; i < 3; i++)
        {
            Money3D gold3D = PoolManager.ins.GetObjectFromPool(Money.infos[Money.Type.Gold].p3d.tr,
                creature.tr.position + Vector3.up, Quaternion.identity).GetComponent<Money3D>();

            // Gold is added only through the coin's callback, not at the moment of death.
            gold3D.Init(() => { User.ins.AddMoney(Money.Type.Gold, gold); });
        }

        // Only a normal stage clears here; a raid ends through its own loop in IEnum_raid.
        if (leftCreatureCnt <= 0 && creatures.Count <= 0)
        {
            if (isOnRaid == false)
            {
                ShowStageResultUi(JLang.Get("스테이지 클리어", "STAGE CLEAR"));
                OnStageSuccess();
            }
        }
    }

    public void OnClick_addBoomerang()
    {
        // Both checks run before any state changes, so a refused press costs nothing.
        if (User.ins.s.bSs.Count >= User.ins.stats[Stat.Type.MaxBCnt].c)
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("보유가능한 부메랑 수 초과", "Reach Max Boomerang count!"), 1f, false, true);
            return;
        }

        if (User.ins.s.curCraftBCnt <= 0)
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("크래프팅 부메랑 부족", "Crafting Boomerang short!"), 1f, false, true);
            return;
        }

        AddNewBoomerang();
    }

    private void AddNewBoomerang()
    {
        // Collects the levelled chance-up craft passives and sorts them with the highest boomerang
        // index first, so higher tiers are tried before lower ones.
        List<Skill.Craft.Passive.S> skillPss = User.ins.s.skillCraftPSs.FindAll(x => x.ins.statType == Stat.Type.BUpChance && x.lv > 0)
            .OrderByDescending(x => x.ins.bUpChanceIdx).ToList();

        int bIdx = 0;
        // A single roll is shared by all skills and each skill's value is compared alone, not
        // added up. With idx 2 at 0.05 and idx 1 at 0.2, a roll of 0.1 skips idx 2 and picks idx
        // 1; a roll of 0.3 falls through to index 0.
        float val = Range(0f, 1f);

        for (int i = 0; i < skillPss.Count; i++)
        {
            var skillPS = skillPss[i];
            print(skillPS.id + "/" + skillPS.ins.val);

            if (val < skillPS.ins.val)
            {
                bIdx = skillPS.ins.bUpChanceIdx;
                break;
            }
        }

        print(bIdx);
        Boomerang.S a = new Boomerang.S {idx = bIdx};

        User.ins.s.bSs.Add(a);
        // Uses one crafting charge, which IEnum_addBCnt refills over time.
        User.ins.s.curCraftBCnt--;
        User.ins.SetRecord(Record.Type.BMake, User.ins.GetRecordV(Record.Type.BMake) + 1f);
        AddNewBoomerang(a);
    }

    private void AddNewBoomerang(Boomerang.S bs)
    {
        // Always starts from the same base prefab; the tier comes only from bs in Init.
        Boomerang boomerang = Resources.Load<Boomerang>("Boomerangs/0_base");

        Boomerang newB = PoolManager.ins
            .GetObjectFromPool(boomerang.transform, Vector3.zero, Quaternion.identity).GetComponent<Boomerang>();

        // Drops the new boomerang from height 5.5 at a random spot in x -2..2 and z -5..-2, with a
        // random yaw.
        Vector3 pos = new Vector3(Range(-2f, 2f), 5.5f, Range(-5f, -2f));
        Quaternion rot = Quaternion.Euler(0f, Range(0f, 360f), 0f);

        newB.Init(bs, Boomerang.State.Forge);
        // Detached from any parent the pool may have set, so the world position and rotation below
        // apply directly.
        newB.tr.SetParent(null);
        newB.tr.position = pos;
        newB.tr.rotation = rot;

        OnBoomerangChnaged();
    }

    private IEnumerator IEnum_addBCnt()
    {
        txt_maxCraftBCnt.text = User.ins.stats[Stat.Type.MaxCraftBCnt].c.ToString();
        txt_curCraftBCnt.text = User.ins.s.curCraftBCnt.ToString();

        while (true)
        {
            if (User.ins.s.curCraftBCnt < User.ins.stats[Stat.Type.MaxCraftBCnt].c)
            {
                float dt = 0.1f;

                // Fills in 0.1-second ticks of 0.1/interval each; a 5-second interval gives 0.02
                // per tick and 50 ticks. The interval stat is read on every tick, so changes apply
                // mid-fill.
                while(makeBProgress < 1f)
                {
                    float bCraftInterval = User.ins.stats[Stat.Type.BCraftInterval].c;
                    float bCraftProgressSpeedFactor = 1f / bCraftInterval;
                    makeBProgress += dt * bCraftProgressSpeedFactor;
                    img_progress.fillAmount = makeBProgress;

                    yield return new WaitForSeconds(dt);
                }

                // Resets to 0 rather than carrying any overshoot past 1.
                makeBProgress = 0f;
                User.ins.s.curCraftBCnt++;
                txt_curCraftBCnt.text = User.ins.s.curCraftBCnt.ToString();
            }
            else
            {
                // At the cap it polls every 0.1 s, so the refill resumes soon after a boomerang is
                // crafted.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    public void StartRaid(Raid.Mode mode, int idx) // 0 : Boss, 1 : Defense
    {
        // Stops the stage spawner first, since both spawners count down the same leftCreatureCnt.
        StopCoroutine("IEnum_spawnCreatures");
        co_raid = StartCoroutine(IEnum_raid(mode, idx));
    }

    IEnumerator IEnum_raid(Raid.Mode mode, int idx)
    {
        isOnRaid = true;
        raidIdx = idx;

        List<Creature> creaturePrefabs = new List<Creature>();
        int totalCratureCnt = 0;
        int maxCreatureCnt = 10;

        // The raid keeps the background of the current stage.
        int bgIdx = Mathf.Max(0, (User.ins.s.curStage / 10) % ScrollManager.ins.units.Count);
        print(User.ins.s.curStage + "/" + ScrollManager.ins.units.Count + "/" + bgIdx);

        LeanTween.value(gameObject, (float t) =>
        {
            img_screen.color = new Color(0.7f, 0.9f, 0.9f, t);
        }, 0f, 1f, 0.1f);

        yield return new WaitForSeconds(0.1f);

        ScrollManager.ins.ChangeBg(bgIdx);

        // Relies on ReturnToPool removing each creature from creatures, as in ChangeStage.
        while (creatures.Count > 0)
        {
            creatures[0].ReturnToPool();
        }

        character.stats[Stat.Type.Hp].c = User.ins.stats[Stat.Type.Hp].c;
        OnCharacterUiInfoChanged(character);

        aSource.clip = aClip_raidBgm;
        aSource.Play();

        // Fast scroll during the raid intro. Only the next ChangeStage, through the restarted
        // stage spawner, sets the speed again.
        ScrollManager.ins.velZ = 7;
        yield return new WaitForSeconds(0.2f);

        LeanTween.value(gameObject, (float t) =>
        {
            img_screen.color = new Color(0.7f, 0.9f, 0.9f, t);
        }, 1f, 0f, 0.1f);

        yield return new WaitForSeconds(3f);

        switch (mode)
        {
            case Raid.Mode.Boss:
                totalCratureCnt = 1;
                // Boss mode spawns a single creature loaded from Resources by the boss id.
                Creature creatureP = Resources.Load<Creature>("Bosses/" + Raid.allBosses[idx].id);
                Jui.ins.ShowGameMsg(JLang.Get("보스전 시작", "Boss Raid Start"), Color.white);
                creaturePrefabs.Add(creatureP);
                break;
            case Raid.Mode.Defense:
                // Defense raid idx spawns (idx+1)*10 creatures picked from the prefabs of stage
                // idx*10; idx 2 gives 30 creatures from stage 20's set.
                totalCratureCnt = (idx + 1) * 10;
                creaturePrefabs = ScrollManager.ins.GetCreaturePrefabs(idx * 10);
                break;
        };

        leftCreatureCnt = totalCratureCnt;

        // Spawns at most one creature per second with at most 10 alive. The loop ends when all are
        // spawned and dead, or when OnLCharacterDie clears isOnRaid.
        while (isOnRaid)
        {
            int spawnedCnt = creatures.Count;

            if (leftCreatureCnt > 0)
            {
                if (spawnedCnt < maxCreatureCnt)
                {
                    Vector3 pos = new Vector3(Range(-5f, 5f), 0, 30);
                    Quaternion rot = Quaternion.Euler(0f, 180, 0);
                    // The integer Range excludes its upper bound, so every index in the prefab
                    // list can be picked.
                    Creature prefab = creaturePrefabs[Range(0, creaturePrefabs.Count)];
                    Creature creature = PoolManager.ins.GetObjectFromPool(prefab.tr, pos, rot).GetComponent<Creature>();
                    leftCreatureCnt--;
                }
            }
            else
            {
                if (spawnedCnt <= 0)
                    break;
            }

            yield return new WaitForSeconds(1f);
        }

        isOnRaid = false;

        aSource.clip = aClip_normalBgm;
        aSource.Play();

        // Success is decided only by the character having HP left after the loop.
        if (character.stats[Stat.Type.Hp].c > 0)
        {
            ShowStageResultUi(JLang.Get("레이드 성공", "RAID SUCCESS"));

            switch (mode)
            {
                case Raid.Mode.Boss:
                    Raid bossA = Raid.allBosses[idx];
                    User.ins.s.bossSs[idx].isCleared = true;
                    // A cleared raid is locked for 20 minutes of local time.
                    User.ins.s.bossSs[idx].nextTrialTime = DateTime.Now.AddMinutes(20);
                    // Reward rolls a float between the boss's bounds and rounds up; bounds 3..5
                    // with a roll of 3.2 pay 4.
                    User.ins.AddMoney(Money.Type.Ruby, Mathf.Ceil(Range(bossA.minRuby, bossA.maxRuby)));
                    User.ins.AddMoney(Money.Type.Emerald, Mathf.Ceil(Range(bossA.minEmerald, bossA.maxEmerald)));
                    User.ins.SetRecord(Record.Type.BossKill, User.ins.GetRecordV(Record.Type.BossKill) + 1);

                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("보스전 보상을 수령하였습니다.", "Boss sucess rewarded."), 1.5f, false,
                        true);
                    break;
                case Raid.Mode.Defense:
                    User.ins.s.defenseSs[idx].isCleared = true;
                    User.ins.s.defenseSs[idx].nextTrialTime = DateTime.Now.AddMinutes(20);
                    User.ins.SetRecord(Record.Type.Defense, User.ins.GetRecordV(Record.Type.Defense) + 1);
                    break;
            }

            // Forces the overlay so the return to normal play is always shown, even without a
            // background change.
            ChangeStage(true, false, true);
        }
        else
        {
            ShowStageResultUi(JLang.Get("레이드 실패", "RAID FAIL"));
            ChangeStage(true, true, true);
        }
    }

    public void UpdateSkillBtns()
    {
        // Buttons are matched to saved skills by list position, so each button list must be at
        // least as long as its skill list.
        for (int i = 0; i < User.ins.s.skillBattleASs.Count; i++)
        {
            var skillBattleAS = User.ins.s.skillBattleASs[i];

            if (skillBattleAS.lv >= 1)
            {
                battleSkillBtns[i].Show(skillBattleAS);
            }
            else
            {
                battleSkillBtns[i].Hide();
            }
        }

        for (int i = 0; i < User.ins.s.skillCraftASs.Count; i++)
        {
            var skillCraftAS = User.ins.s.skillCraftASs[i];

            if (skillCraftAS.lv >= 1)
            {
                craftSkillBtns[i].Show(skillCraftAS);
            }
            else
            {
                craftSkillBtns[i].Hide();
            }
        }
    }

    public void UseBattleSkill(Skill.Battle.Active skill)
    {
        aSource.PlayOneShot(aClip_skill);

        string id = skill.s.id;

        switch (id)
        {
            // Doubles Pow and halves it again after the duration; overlapping casts multiply and
            // divide in turn and cancel out.
            case Skill.Battle.Active.Id.PowX2:
                curBattleSkillAs.Add(skill);
                User.ins.stats[Stat.Type.Pow].c *= 2f;
                character.UseActiveBattleSkill(skill.s, true);
                LeanTween.delayedCall(skill.duration, () =>
                {
                    curBattleSkillAs.Remove(skill);
                    User.ins.stats[Stat.Type.Pow].c *= 0.5f;
                    character.UseActiveBattleSkill(skill.s, false);
                });
                break;
            case Skill.Battle.Active.Id.ForceCri:
                curBattleSkillAs.Add(skill);
                // Keeps the crit chance from before the cast and puts it back when the effect
                // ends.
                float initCriChance = User.ins.stats[Stat.Type.CriChance].c;
                User.ins.stats[Stat.Type.CriChance].c = 1f;
                character.UseActiveBattleSkill(skill.s, true);
                LeanTween.delayedCall(skill.duration, () =>
                {
                    curBattleSkillAs.Remove(skill);
                    User.ins.stats[Stat.Type.CriChance].c = initCriChance;
                    character.UseActiveBattleSkill(skill.s, false);
                });
                break;
            // Unlike the first two skills, this one and BigB are not added to curBattleSkillAs,
            // and they reset to fixed values (1 and 0) instead of saved ones.
            case Skill.Battle.Active.Id.AttackSpdX3:
                User.ins.stats[Stat.Type.AttackSpeed].c = 3f;
                character.UseActiveBattleSkill(skill.s, true);
                LeanTween.delayedCall(skill.duration, () =>
                {
                    User.ins.stats[Stat.Type.AttackSpeed].c = 1f;
                    character.UseActiveBattleSkill(skill.s, false);
                });
                break;
            case Skill.Battle.Active.Id.BigB:
                User.ins.stats[Stat.Type.AdditionalB].c = 2f;
                character.UseActiveBattleSkill(skill.s, true);
                LeanTween.delayedCall(skill.duration, () =>
                {
                    User.ins.stats[Stat.Type.AdditionalB].c = 0f;
                    character.UseActiveBattleSkill(skill.s, false);
                });
                break;
        }
    }

    public bool UseCraftSkill(Skill.Craft.Active skill)
    {
        switch (skill.s.id)
        {
            case Skill.Craft.Active.Id.Magnet:
                List<Boomerang.S> mergedBs = new List<Boomerang.S>();

                // Finds the first saved boomerang whose idx is shared by at least one other, then
                // merges the first two matches.
                for (int i = 0; i < User.ins.s.bSs.Count; i++)
                {
                    var bS = User.ins.s.bSs[i];
                    mergedBs = User.ins.s.bSs.FindAll(x => x.idx == bS.idx);

                    if (mergedBs.Count > 1)
                        break;
                }

                if (mergedBs.Count > 1)
                {
                    Boomerang.Merge(mergedBs[0], mergedBs[1]);
                }

                return true;
            case Skill.Craft.Active.Id.AutoMakeB:
                // Returns true only when a boomerang was made and the cap is still not reached; a
                // full inventory or no craft charge returns false.
                if (User.ins.s.bSs.Count < User.ins.stats[Stat.Type.MaxBCnt].c)
                {
                    if (User.ins.s.curCraftBCnt > 0)
                    {
                        AddNewBoomerang();

                        if (User.ins.s.bSs.Count == User.ins.stats[Stat.Type.MaxBCnt].c)
                        {
                            return false;
                        }

                        return true;
                    }

                    return false;
                }

                return false;
            case Skill.Craft.Active.Id.Ruby:
                // Burst origins use fixed button positions 2 and 3 in craftSkillBtns.
                uiGoldBurst.Burst(Money.Type.Ruby, 1, craftSkillBtns[2].transform);
                User.ins.AddMoney(Money.Type.Ruby, 1);

                return true;
            case Skill.Craft.Active.Id.Emerald:
                uiGoldBurst.Burst(Money.Type.Emerald, 1, craftSkillBtns[3].transform);
                User.ins.AddMoney(Money.Type.Emerald, 1);

                return true;
            default:
                return true;
        }
    }

    public void OnToggleUI(bool isOn, bool isMoveUiCamPosition)
    {
        if (isOn)
        {
            // Opening a panel tweens the camera and the boomerang queue from the high pose to the
            // low pose over 0.3 s; closing runs the same values in reverse.
            LeanTween.value(gameObject, (float t) =>
            {
                camTr.position = Vector3.Lerp(new Vector3(0, 13.75f, -5), new Vector3(0, 5.77f, -13.69f), t);
                camTr.eulerAngles = Vector3.Lerp(new Vector3(49, 0, 0), new Vector3(25.294f, 0, 0), t);
                boomerangQRoot.position = Vector3.Lerp(new Vector3(-1.93f, 4.89f, -2.18f), new Vector3(-2.56f, 1.63f, -3.74f), t);
                boomerangQRoot.eulerAngles = Vector3.Lerp(new Vector3(0f, 0f, 0f), new Vector3(-82.659f, 0f, 0f), t);
            }, 0f, 1f, 0.3f).setEaseOutCubic();
        }
        else
        {
            LeanTween.value(gameObject, (float t) =>
            {
                camTr.position = Vector3.Lerp(new Vector3(0, 5.77f, -13.69f), new Vector3(0, 13.75f, -5), t);
                camTr.eulerAngles = Vector3.Lerp(new Vector3(25.294f, 0, 0), new Vector3(49, 0, 0), t);
                boomerangQRoot.position = Vector3.Lerp(new Vector3(-2.56f, 1.63f, -3.74f), new Vector3(-1.93f, 4.89f, -2.18f), t);
                boomerangQRoot.eulerAngles = Vector3.Lerp(new Vector3(-82.659f, 0f, 0f), new Vector3(0, 0f, 0f), t);
            }, 0f, 1f, 0.3f).setEaseOutCubic();
        }
    }

    private void ShowUiMakeB()
    {
        if (isUiMakeBOn)
            return;

        isUiMakeBOn = true;
        // The two views differ only in the UI camera's z position (0 when shown, 8.5 when hidden);
        // both methods return early if the view is already in the requested state.
        uiCamTr.position = new Vector3(0, 10f, 0f);
    }

    private void HideUiMakeB()
    {
        if (isUiMakeBOn == false)
            return;

        isUiMakeBOn = false;
        uiCamTr.position = new Vector3(0, 10f, 8.5f);
    }

    public void OnToggleOn(int idx)
    {
        // Stored even for indices that match no case, and OnToggleOffAll later closes whatever
        // index this holds.
        tglIdx = idx;
        SoundManager.Play(SoundManager.Type.Click);

        switch (idx.ToString())
        {
            case "0":
            case "1":
            case "2":
            case "3":
            case "4":
            case "5":
            case "6":
            case "7":
            case "8":
                // Index 6 cannot be opened while a raid is running.
                if (idx == 6 && isOnRaid)
                {
                    Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("이미 진행중입니다.", "It's processing already."), 1f, false, true);
                    return;
                }

                // Index 2 is the costume view; it turns on the orbit camera and turns off the main
                // camera.
                isOnCustume = idx == 2;
                costumeCam.gameObject.SetActive(isOnCustume);
                cam.gameObject.SetActive(isOnCustume == false);

                // The camera tween and the make-boomerang view are changed only when coming from
                // the closed state; switching between panels only swaps the panel.
                if (isUiOn == false)
                {
                    isUiOn = true;
                    OnToggleUI(isUiOn, false);
                    HideUiMakeB();
                }

                // Indices 0 to 8 address uiBtmPns directly, so that list needs at least nine
                // entries.
                uiBtmPns[idx].Show();
                break;
            // Index 9 opens the make-boomerang view instead of a bottom panel.
            case "9":
                if (isUiOn == false)
                {
                    isUiOn = true;
                    OnToggleUI(isUiOn, true);
                }

                ShowUiMakeB();
                break;
        }
    }

    public void OnToggleOffAll(UiToggle tgl)
    {
        tgl.Toggle(false);
        // Closes whatever panel was opened last, with the all-off flag so the camera returns to
        // its default pose.
        OnToggleOff(tglIdx, true);
    }

    public void OnToggleOff(int idx, bool isAllTglOff)
    {
        switch (idx.ToString())
        {
            case "0":
            case "1":
            case "2":
            case "3":
            case "4":
            case "5":
            case "6":
            case "7":
            case "8":

                if (idx == 2)
                    isOnCustume = false;

                // The camera tween back and the camera swap happen only when everything is being
                // closed; closing one panel to open another leaves them as they are.
                if (isUiOn && isAllTglOff)
                {
                    isUiOn = false;
                    OnToggleUI(isUiOn, false);
                    costumeCam.gameObject.SetActive(false);
                    cam.gameObject.SetActive(true);
                }

                uiBtmPns[idx].Hide();
                break;
            case "9":
                if (isUiOn && isAllTglOff)
                {
                    isUiOn = false;
                    OnToggleUI(isUiOn, true);
                    costumeCam.gameObject.SetActive(false);
                    cam.gameObject.SetActive(true);
                }

                HideUiMakeB();
                break;
        }
    }

    void ShowStageResultUi(string _str)
    {
        txt_stageResult.text = _str;
        // The banner punches in and hides itself 2 seconds later.
        rt_stageClear.gameObject.SetActive(true);
        LeanTween.scale(rt_stageClear.gameObject, Vector3.one * 1.5f, 0.5f).setEasePunch();
        LeanTween.delayedCall(2f, () => { rt_stageClear.gameObject.SetActive(false); });
    }

    public void StageBack1()
    {
        User.ins.s.curStage--;
        // All four stage-navigation buttons clamp to 0..MaxStage record; from 5 with a max of 12,
        // StageFwd10 lands on 12.
        User.ins.s.curStage = Mathf.Clamp(User.ins.s.curStage, 0, (int)User.ins.GetRecordV(Record.Type.MaxStage));
        // Uses the default arguments, so the overlay appears only if the new stage has a different
        // background.
        ChangeStage();
    }

    public void StageBack10()
    {
        User.ins.s.curStage -= 10;
        User.ins.s.curStage = Mathf.Clamp(User.ins.s.curStage, 0, (int)User.ins.GetRecordV(Record.Type.MaxStage));
        ChangeStage();
    }

    public void StageFwd1()
    {
        User.ins.s.curStage++;
        User.ins.s.curStage = Mathf.Clamp(User.ins.s.curStage, 0, (int)User.ins.GetRecordV(Record.Type.MaxStage));
        ChangeStage();
    }

    public void StageFwd10()
    {
        User.ins.s.curStage += 10;
        User.ins.s.curStage = Mathf.Clamp(User.ins.s.curStage, 0, (int)User.ins.GetRecordV(Record.Type.MaxStage));
        ChangeStage();
    }

    public void OnClick_deleteSave()
    {
        // Clears only PlayerPrefs; the in-memory User state read throughout this class is not
        // touched here.
        PlayerPrefs.DeleteAll();
    }
}
