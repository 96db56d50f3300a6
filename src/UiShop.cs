/*
 * Builds a fixed catalog of store items and costume sets, then fills the shop panels with them and
 * runs three timed free rewards. The constructor fills three lists. OnIapInitiated reads them once
 * the IAP client's product inventory is loaded. It creates one row per entry and matches each row
 * to a store product by the Sku name to show its localized price. Purchase buttons go through
 * IAPManager, and the item's reward callback runs when the purchase succeeds. Show reloads the
 * three next-available times from PlayerPrefs and starts a coroutine that keeps their labels and
 * buttons current. The reward handlers grant currency, push the matching time 20 minutes ahead and
 * save it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiShop : UiBottomPanel
{
    /// <summary>
    /// Each member's name, via ToString(), is both the store product id looked up in OnIapInitiated
    /// and the icon file name under IconsShop, so renaming a member changes both lookups.
    /// </summary>
    public enum Sku {
        no_ad,
        start_p, attendance_p,
        dia_p1, dia_p2, dia_p3,
        ruby_p1, ruby_p2, ruby_p3,
                
        // #Consumable Start
        ruby200,
        /// <summary>
        /// From ruby200 to ruby14000, each purchase callback calls Consume with the same string as
        /// the Sku name, so the product can be bought again.
        /// </summary>
        ruby600,
        ruby1000,
        ruby2000,
        ruby6000,
        ruby10000,
        ruby14000,
        
        /// <summary>
        /// Costume members are paired with a ruby price in CostumeSet rather than with a store
        /// product.
        /// </summary>
        costume1,
        costume2,
        costume3,
        costume4,
        costume5,
        costume6
    }
    
    /// <summary>
    /// Pairs a Sku with Korean and English text and with the reward to apply after a successful
    /// purchase.
    /// </summary>
    public class Item {
        
        public Sku sku;
        protected string titleKo, titleEn, descKo, descEn;
        protected Sprite icon;
        /// <summary>
        /// Run from the purchase success callback wired in OnIapInitiated; it must apply the whole
        /// reward itself.
        /// </summary>
        public System.Action actOnPurchased;

        public Item(Sku _sku, string _titleKo, string _titleEn, string _descKo, string _descEn, System.Action _actOnPurchased) {
            sku = _sku;
            titleKo = _titleKo;
            titleEn = _titleEn;
            descKo = _descKo;
            descEn = _descEn;
            actOnPurchased = _actOnPurchased;
        }
        
        public string GetTitle() {
            return JLang.Get(titleKo, titleEn);
        }
        
        public string GetDesc() {
            return JLang.Get(descKo, descEn);
        }

        public Sprite GetIcon() {
            // The sprite is loaded on first request and cached, for example Sku.ruby600 loads
            // "IconsShop/ruby600"; if the load yields null, the next call tries again.
            if (icon == null) icon = Resources.Load<Sprite>("IconsShop/" + sku.ToString());
            return icon;
        }
    }
    
    /// <summary>
    /// Holds display data and a ruby price; OnIapInitiated shows these in the second panel with
    /// title, description and icon only, and gives them no button listener.
    /// </summary>
    public class CostumeSet {
        
        public Sku sku;
        public int costumeSetId;
        protected string titleKo, titleEn, descKo, descEn;
        /// <summary>
        /// Price in rubies, for example 8000 for costume1 and 4000 for the others.
        /// </summary>
        public float rubyPrice;
        protected Sprite icon;

        public CostumeSet(Sku _sku, string _costumeSetId, string _titleKo, string _titleEn, string _descKo, string _descEn, float _rubyPrice) {
            sku = _sku;
            titleKo = _titleKo;
            titleEn = _titleEn;
            descKo = _descKo;
            descEn = _descEn;
            rubyPrice = _rubyPrice;
        }
        
        public string GetTitle() {
            return JLang.Get(titleKo, titleEn);
        }
        
        public string GetDesc() {
            return JLang.Get(descKo, descEn);
        }

        public Sprite GetIcon() {
            if (icon == null) icon = Resources.Load<Sprite>("IconsShop/" + sku.ToString());
            return icon;
        }
    }
    
    /// <summary>
    /// The three lists are filled in the constructor and read by OnIapInitiated to build the rows.
    /// </summary>
    [SerializeField] List<Item> oneTimeItems;
    [SerializeField] List<Item> consumableItems;
    [SerializeField] List<CostumeSet> costumeSets;

    [SerializeField] Button btn_adRuby, btn_adEmerald, btn_freeRuby;
    [SerializeField] Text  txt_adRubyCool, txt_adEmeraldCool, txt_freeRubyCool;

    /// <summary>
    /// Moments when each reward becomes available again; a value at or before now means it is
    /// ready.
    /// </summary>
    System.DateTime nextAdRubyTime, nextAdEmeraldTime, nextFreeRubyTime;
    
    
    public UiShop() {

        // One-time packages; each successful purchase disables its row's button for the rest of
        // the session.
        oneTimeItems = new List<Item> {
            new Item(Sku.no_ad,"광고제거 루비 패키치", "AD free package", "동영상 광고 + 상단 광고 제거 + 루비 600개", "Remove ADs + Ruby 600", () => {
                User.ins.s.isRemoveAd = true;
                AdManager.ins.DisableAllAds();
                User.ins.AddMoney(Money.Type.Ruby, 600);
            }),
            new Item(Sku.start_p,"스타트 패키지", "Start pakage", "루비 600개 + 에메랄드 600개" ,"Ruby 600 + Emerald 600", () => {
                User.ins.AddMoney(Money.Type.Ruby, 600);
                User.ins.AddMoney(Money.Type.Emerald, 600);
            }),
            new Item(Sku.attendance_p,"출석체크 보상 2배", "Attendance reward X2", "평생 출석체크 보상 2배" ,"Attendance reward X2 forever", () => {
                // This is an assignment rather than an increase, so a repeated call still leaves
                // the value at 2.
                User.ins.stats[Stat.Type.ar_attendancePow].c = 2;
            }),
            new Item(Sku.ruby_p1,"루비 패키지", "Ruby package", "루비 2,200 + 보너스 루비 2,200" ,"Ruby 2,200 + bonus ruby 2,200", () => {
                // The grant is base plus bonus, 2,200 + 2,200 = 4,400, matching the description
                // text.
                User.ins.AddMoney(Money.Type.Ruby, 4400);
            }),
            new Item(Sku.ruby_p2,"루비 패키지2", "Ruby package1", "루비 6,600 + 보너스 루비 6,600" ,"Ruby 6,600 + bonus ruby 6,600", () => {
                User.ins.AddMoney(Money.Type.Ruby, 13200);
            }),
            new Item(Sku.ruby_p3,"루비 패키지3", "Ruby package2", "루비 19,800 + 보너스 루비 19,800" ,"Ruby 19,800 + bonus ruby 19,800", () => {
                User.ins.AddMoney(Money.Type.Ruby, 39600);
            }),
            
        };
        
        // Each consumable grants base plus bonus, for example ruby2000 gives 2,000 + 800 = 2,800,
        // and then consumes the product under its Sku name.
        consumableItems = new List<Item> {

            new Item(Sku.ruby200, "루비 200개", "Ruby 200", "루비 200 + 보너스 루비 20", "Ruby 200 + bonus 20", () => {
                User.ins.AddMoney(Money.Type.Ruby, 220);
                AndroidInAppPurchaseManager.Client.Consume("ruby200");
            }),
            new Item(Sku.ruby600, "루비 600개", "Ruby 600", "루비 600 + 보너스 루비 120", "Ruby 600 + bonus 120", () => {
                User.ins.AddMoney(Money.Type.Ruby, 720);
                AndroidInAppPurchaseManager.Client.Consume("ruby600");
            }),
            new Item(Sku.ruby1000, "루비 1,000개", "Ruby 1,000", "루비 1,000 + 보너스 루비 300", "Ruby 1,000 + bonus 300", () => {
                User.ins.AddMoney(Money.Type.Ruby, 1300);
                AndroidInAppPurchaseManager.Client.Consume("ruby1000");
            }),
            new Item(Sku.ruby2000, "루비 2,000개", "Ruby 2,000", "루비 2,000 + 보너스 루비 800", "Ruby 2,000 + bonus 800", () => {
                User.ins.AddMoney(Money.Type.Ruby, 2800);
                AndroidInAppPurchaseManager.Client.Consume("ruby2000");
            }),
            new Item(Sku.ruby6000, "루비 6,000개", "Ruby 6,000", "루비 6,000 + 보너스 루비 3,000", "Ruby 6,000 + bonus 3,000", () => {
                User.ins.AddMoney(Money.Type.Ruby, 9000);
                AndroidInAppPurchaseManager.Client.Consume("ruby6000");
            }),
            new Item(Sku.ruby10000, "루비 10,000개", "Ruby 10,000", "루비 10,000 + 보너스 루비 6,000", "Ruby 10,000 + bonus 6,000", () => {
                User.ins.AddMoney(Money.Type.Ruby, 16000);
                AndroidInAppPurchaseManager.Client.Consume("ruby10000");
            }),
            new Item(Sku.ruby14000, "루비 14,000개", "Ruby 14,000", "루비 14,000 + 보너스 루비 9,800", "Ruby 14,000 + bonus 9,800", () => {
                User.ins.AddMoney(Money.Type.Ruby, 23800);
                AndroidInAppPurchaseManager.Client.Consume("ruby14000");
            }),
            
        };
        
        // The English title and description are empty strings for every costume set.
        costumeSets = new List<CostumeSet> {

            new CostumeSet(Sku.costume1, "1", "코스튬1", string.Empty, "가나다라마", string.Empty, 8000),
            new CostumeSet(Sku.costume2, "2", "코스튬2", string.Empty, "가나다라마", string.Empty, 4000),
            new CostumeSet(Sku.costume3, "3", "코스튬3", string.Empty, "가나다라마", string.Empty, 4000),
            new CostumeSet(Sku.costume4, "4", "코스튬4", string.Empty, "가나다라마", string.Empty, 4000),
            new CostumeSet(Sku.costume5, "5", "코스튬5", string.Empty, "가나다라마", string.Empty, 4000),
            new CostumeSet(Sku.costume6, "6", "코스튬6", string.Empty, "가나다라마", string.Empty, 4000),
            
        };
    }


    /// <summary>
    /// Call only after the IAP inventory is loaded, because each row's price comes from it. Rows
    /// are inserted from sibling index 5. With the six one-time items that is indices 5 to 10; the
    /// index then moves from 11 to 13, and the seven consumables fill 13 to 19.
    /// </summary>
    public void OnIapInitiated() {
        var pds = AndroidInAppPurchaseManager.Client.Inventory.Products;
        var siblingIdx = 5;
        var panel = panels[0];
        
        for(int i = 0; i < oneTimeItems.Count; i++) {
            var item = oneTimeItems[i];
            // Finds the store product whose SKU equals the enum name; its LocalizedPrice becomes
            // the button label.
            var pd = pds.Find(x => x.SKU == item.sku.ToString());
            
            // Each row is created from the panel's liP under liRoot. Its parts are found by the
            // child names btn_ok, txt_title, txt_desc, img_icon and txt_price, so the prefab must
            // keep those names.
            var item_go = JMethod.Inatnatiate(panel.liP, panel.liRoot);
            var btn = item_go.Find("btn_ok").GetComponent<Button>();
            item_go.SetSiblingIndex(siblingIdx++);
            
            item_go.Find("txt_title").GetComponent<Text>().text = item.GetTitle();
            item_go.Find("txt_desc").GetComponent<Text>().text = item.GetDesc();
            item_go.Find("img_icon").GetComponent<Image>().sprite = item.GetIcon();
            btn.transform.Find("txt_price").GetComponent<Text>().text = pd.LocalizedPrice;
            btn.onClick.AddListener(() => {
                // item and btn are declared inside the loop, so each listener captures its own row
                // rather than the last one.
                IAPManager.ins.Purchase(item.sku.ToString(), () => {
                    btn.interactable = false;
                    item.actOnPurchased();
                });
            });
        }
        
        // Leaves two sibling slots between the one-time rows and the consumable rows.
        siblingIdx += 2;
        for(int i = 0; i < consumableItems.Count; i++) {
            var item = consumableItems[i];
            var pd = pds.Find(x => x.SKU == item.sku.ToString());
            
            var item_go = JMethod.Inatnatiate(panel.liP, panel.liRoot);
            var btn = item_go.Find("btn_ok").GetComponent<Button>();
            item_go.SetSiblingIndex(siblingIdx++);
            
            item_go.Find("txt_title").GetComponent<Text>().text = item.GetTitle();
            item_go.Find("txt_desc").GetComponent<Text>().text = item.GetDesc();
            item_go.Find("img_icon").GetComponent<Image>().sprite = item.GetIcon();
            btn.transform.Find("txt_price").GetComponent<Text>().text = pd.LocalizedPrice;
            btn.onClick.AddListener(() => {
                // Unlike one-time rows, the button stays enabled so the pack can be bought
                // repeatedly.
                IAPManager.ins.Purchase(item.sku.ToString(), () => {
                    item.actOnPurchased();
                });
            });
        }
        
        // Costume rows go into the second panel with no sibling index set.
        panel = panels[1];
        for(int i = 0; i < costumeSets.Count; i++) {
            var item_go = JMethod.Inatnatiate(panel.liP, panel.liRoot);
            var item = costumeSets[i];
            
            item_go.Find("txt_title").GetComponent<Text>().text = item.GetTitle();
            item_go.Find("txt_desc").GetComponent<Text>().text = item.GetDesc();
            item_go.Find("img_icon").GetComponent<Image>().sprite = item.GetIcon();
        }
    }
    
    public override void Show()
    {
        base.Show();
        
        StartCoroutine("IEnum_updateCoolTimes");
        // A missing key falls back to now, making the reward ready at once. The stored text is
        // read back with DateTime.Parse, so it must stay in the format written by
        // DateTime.ToString in the reward handlers.
        nextAdRubyTime = PlayerPrefs.HasKey("nextAdRubyTime")? System.DateTime.Parse(PlayerPrefs.GetString("nextAdRubyTime")) : System.DateTime.Now;
        nextAdEmeraldTime = PlayerPrefs.HasKey("nextAdEmeraldTime")? System.DateTime.Parse(PlayerPrefs.GetString("nextAdEmeraldTime")) : System.DateTime.Now;
        nextFreeRubyTime = PlayerPrefs.HasKey("nextFreeRubyTime")? System.DateTime.Parse(PlayerPrefs.GetString("nextFreeRubyTime")) : System.DateTime.Now;
    }
    
    
    
    /// <summary>
    /// Loops for as long as the coroutine runs. For each timer, a positive remaining span shows
    /// "minutes : seconds" and disables the button; otherwise it shows the ready text and enables
    /// it. Only the Minutes and Seconds components are printed, without padding, so 65 seconds left
    /// reads "1 : 5".
    /// </summary>
    IEnumerator IEnum_updateCoolTimes() {
        
        while(true) {
            
            var span_adRuby = nextAdRubyTime.Subtract(System.DateTime.Now);
            
            if(span_adRuby.TotalSeconds > 0) {
                string timeStr = span_adRuby.Minutes + " : " + span_adRuby.Seconds;
                txt_adRubyCool.text = JLang.Get("남은시간 : " + timeStr, "Left time : " + timeStr);
                btn_adRuby.interactable = false;
            } else {
                txt_adRubyCool.text = JLang.Get("준비완료 ", "Ready to get! ");
                btn_adRuby.interactable = true;
            }
            
            
            var span_adEmerald = nextAdEmeraldTime.Subtract(System.DateTime.Now);

            if(span_adEmerald.TotalSeconds > 0) {
                string timeStr = span_adEmerald.Minutes + " : " + span_adEmerald.Seconds;
                txt_adEmeraldCool.text = JLang.Get("남은시간 : " + timeStr, "Left time : " + timeStr);
                btn_adEmerald.interactable = false;
            } else {
                txt_adEmeraldCool.text = JLang.Get("준비완료 ", "Ready to get! ");
                btn_adEmerald.interactable = true;
            }
            
            
            var span_freeRuby = nextFreeRubyTime.Subtract(System.DateTime.Now);
            
            if(span_freeRuby.TotalSeconds > 0) {
                string timeStr = span_freeRuby.Minutes + " : " + span_freeRuby.Seconds;
                txt_freeRubyCool.text = JLang.Get("남은시간 : " + timeStr, "Left time : " + timeStr);
                btn_freeRuby.interactable = false;
            } else {
                txt_freeRubyCool.text = JLang.Get("준비완료 ", "Ready to get! ");
                btn_freeRuby.interactable = true;
            }
            
            // The labels refresh every 0.3 seconds rather than every frame.
            yield return new WaitForSeconds(0.3f);
        }
    }
    
    
    public void OnClick_adRuby() {
        // The first lambda is passed to AdManager's ad coroutine as the action that grants the
        // reward and restarts the 20-minute cooldown.
        StartCoroutine(AdManager.ins.IEnum_showUnityAdWhenReady(
            () => {
                // The integer overload of Random.Range excludes its maximum, so the reward is 5 to
                // 9 rubies.
                var rewarded = Random.Range(5, 10);
                User.ins.AddMoney(Money.Type.Ruby, rewarded);
                nextAdRubyTime = System.DateTime.Now.AddMinutes(20);
                // Persisting the time makes the cooldown survive a restart; Show reads it back.
                PlayerPrefs.SetString("nextAdRubyTime", nextAdRubyTime.ToString());
            }, null, null, "rewardedVideo"));
    }
    
    public void OnClick_adEmerald() {
        StartCoroutine(AdManager.ins.IEnum_showUnityAdWhenReady(
            () => {
                // Grants 10 to 19 emeralds, since the upper bound is exclusive.
                var rewarded = Random.Range(10, 20);
                User.ins.AddMoney(Money.Type.Emerald, rewarded);
                nextAdEmeraldTime = System.DateTime.Now.AddMinutes(20);
                PlayerPrefs.SetString("nextAdEmeraldTime", nextAdEmeraldTime.ToString());
            }, null, null, "rewardedVideo"));
    }
    
    /// <summary>
    /// Grants 1 ruby with no ad at all. Only the button state set by the coroutine holds this back
    /// during the 20-minute cooldown.
    /// </summary>
    public void OnClick_adFreeRuby() {
        int rewarded = 1;
        User.ins.AddMoney(Money.Type.Ruby, rewarded);
        nextFreeRubyTime = System.DateTime.Now.AddMinutes(20);
        PlayerPrefs.SetString("nextFreeRubyTime", nextFreeRubyTime.ToString());
    }
}
