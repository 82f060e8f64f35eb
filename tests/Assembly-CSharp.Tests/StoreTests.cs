/*
 * Drives the store terminal and the paper printer through the shared builders. Store items are
 * ScriptableObject instances whose category flags come from two arguments. The store is built
 * inactive, with its slot prefab under an inactive holder, so the slot lookup searches only the
 * content grid. Tests press slot and buy buttons through their pointer-click handlers, then check
 * balances, slot texts and where a bought unit ends up. The printer test follows one paper through
 * printing, pickup, inspection, filing and payment, and then uses an antidote trigger to start the
 * next print.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class StoreTests : Scene
{
    static StoreItem Item(string name, int price, bool machine = true, bool decoration = false)
    {
        var item = ScriptableObject.CreateInstance<StoreItem>();
        // On purchase the test expects the scene object with this name, such as DrillUnit, to move
        // to the delivery point.
        item.itemName = name; item.sceneObjectName = name + "Unit"; item.price = price;
        item.icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        // An item that is neither a machine nor a decoration counts as an upgrade, so Item("Chip",
        // 100, false) lands in the upgrade category.
        item.isMachine = machine; item.isDecoration = decoration; item.isUpgrade = !machine && !decoration;
        return item;
    }

    // The store terminal's canvas, with its slot prefab kept in an inactive asset holder.
    static StoreManager Store(params StoreItem[] items)
    {
        // Keeping the holder inactive keeps the prefab itself dormant; only its copies under the
        // content grid are seen as slots.
        var assets = Make("Assets"); assets.SetActive(false);
        var prefab = Make("Slot", default, assets.transform);
        var slot = prefab.AddComponent<StoreSlot>();
        slot.nameText = Add<TextMeshProUGUI>("Name", default, prefab.transform);
        slot.priceText = Add<TextMeshProUGUI>("Price", default, prefab.transform);
        slot.iconImage = Add<Image>("Icon", default, prefab.transform);
        Add<Button>("Button", default, prefab.transform);
        var go = Make("Store"); go.SetActive(false);
        var store = go.AddComponent<StoreManager>();
        store.balanceText = Add<TextMeshProUGUI>("Balance", default, go.transform);
        store.contentGrid = Make("Content", default, go.transform).transform;
        store.slotPrefab = prefab;
        store.buyButton = Add<Button>("Buy", default, go.transform);
        store.deliveryPoints = new[] { Make("Dock", new Vector3(5f, 0f, 5f)).transform };
        store.allItems.AddRange(items);
        go.SetActive(true);
        Host.Step();
        return store;
    }

    static StoreSlot[] Slots(StoreManager store) => store.contentGrid.GetComponentsInChildren<StoreSlot>();
    /// <summary>
    /// Calls the button's pointer-click handler directly with an event that has no event system, in
    /// place of a real click. Unity's Button ignores this call when the button is not interactable.
    /// </summary>
    static void Press(Component c) => c.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(null));

    [Fact]
    public void StoreListsCategoriesAndSellsTheChosenItem()
    {
        var drill = Item("Drill", 500);
        var unit = Make("DrillUnit", new Vector3(0f, 0f, -20f));
        var store = Store(drill, Item("Lamp", 200, false, true), Item("Chip", 100, false));
        // The opening balance is 2300 CR. Only machines are listed at first, so Drill is the
        // single slot.
        Assert.Equal("2300 CR", store.balanceText.text);
        var slot = Assert.Single(Slots(store));
        Assert.True(slot.nameText.text == "Drill" && slot.priceText.text == "500 CR" && slot.iconImage.sprite == drill.icon);

        // Categories are chosen by these exact strings, each listing one item here: Decorations
        // shows Lamp and Upgrade shows Chip.
        store.ShowCategory("Decorations");
        Host.Step();
        Assert.Equal("Lamp", Assert.Single(Slots(store)).nameText.text);
        store.ShowCategory("Upgrade");
        Host.Step();
        Assert.Equal("Chip", Assert.Single(Slots(store)).nameText.text);
        store.ShowCategory("Machines");
        Host.Step();

        // Selecting Drill enables Buy, since 500 is within the 2300 balance. Buying moves
        // DrillUnit to the dock at (5,0,5), leaves 2300 - 500 = 1800, marks the item sold and
        // turns Buy off. The slot then shows SOLD in red.
        Press(Slots(store)[0]);
        Assert.True(store.buyButton.interactable);
        Press(store.buyButton);
        Host.Step();
        Assert.Equal(new Vector3(5f, 0f, 5f), unit.transform.position);
        Assert.True(store.balanceText.text == "1800 CR" && drill.isSold && !store.buyButton.interactable);
        slot = Assert.Single(Slots(store));
        Assert.Equal("SOLD", slot.priceText.text);
        Assert.Equal(Color.red, slot.priceText.color);
    }

    [Fact]
    public void BuyStaysOffForTooLittleMoneyAndSoldSlotsCantBeClicked()
    {
        var press = Item("Press", 2000);
        var store = Store(press, Item("Reactor", 5000), Item("Fan", 100));
        Make("PressUnit");
        // Reactor at 5000 exceeds the 2300 balance, so Buy stays off.
        Press(Slots(store)[1]);
        Assert.False(store.buyButton.interactable);

        // Buying the 2000 Press leaves 300, so the 100 Fan is still affordable. The sold Press
        // slot's button is disabled, and pressing it leaves the Fan selection and Buy unchanged.
        Press(Slots(store)[0]);
        Press(store.buyButton);
        Host.Step();
        var slots = Slots(store);
        Press(slots[2]);
        Assert.True(store.buyButton.interactable);
        Assert.False(slots[0].GetComponentInChildren<Button>().interactable);
        Press(slots[0]);
        Assert.True(store.buyButton.interactable);
    }

    [Fact]
    public void PrinterPrintsPapersThatPayWhenFiled()
    {
        var player = Player();
        // A store with no items still starts at 2300, the base for the paper rewards.
        var store = Store();
        var assets = Make("PaperAssets"); assets.SetActive(false);
        var paper = Make("Paper", default, assets.transform);
        Box(paper, new Vector3(0.3f, 0.3f, 0.02f));
        paper.AddComponent<PaperInspector>();
        paper.AddComponent<SimplePrinter>();
        Make("PaperSheet", default, paper.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"), "_MainTex");

        var go = Make("Printer"); go.SetActive(false);
        var printer = go.AddComponent<PrinterManager>();
        printer.storeManager = store;
        printer.paperPrefab = paper;
        printer.spawnPoint = Make("Spawn", new Vector3(0f, 1.6f, 1.5f)).transform;
        printer.sceneFinalLocations = new[] { Make("Tray", new Vector3(2f, 1f, 0f)).transform };
        // The inspection anchor hangs 0.6 in front of the player camera, so a picked-up paper is
        // brought before the eyes.
        printer.sceneInspectionAnchor = Make("Anchor", new Vector3(0f, 0f, 0.6f), player.playerCamera).transform;
        printer.sceneGlobalVolume = Add<Volume>("Volume");
        printer.sceneGlobalVolume.weight = 0f;
        // Two pages with rewards of 100 and 200; the first paper carries page 0 and the next
        // carries page 1.
        printer.pages = new[] { new PageData { image = new Texture2D(1, 1), creditReward = 100 }, new PageData { image = new Texture2D(1, 1), creditReward = 200 } };
        printer.pickupSound = Clip();
        printer.firstPaperDelay = 1f;
        int printed = 0, taken = 0;
        printer.onPaperPrinted.AddListener(() => printed++);
        printer.onPaperPickedUp.AddListener(() => taken++);
        go.SetActive(true);

        // After the 1 second first-paper delay, a paper with page 0's texture sits under the spawn
        // point, but the printed event has not fired yet. It fires within the next 2 seconds, and
        // 1.5 seconds later the paper rests 0.3 along the spawn point's x axis.
        Host.Run(1.1f);
        Assert.Equal(0, printed);
        var first = printer.spawnPoint.GetComponentInChildren<PaperInspector>();
        Assert.Same(printer.pages[0].image, first.GetComponentInChildren<Renderer>().material.mainTexture);
        Host.Run(2f);
        Assert.Equal(1, printed);
        Host.Run(1.5f);
        Assert.True(first.transform.localPosition == new Vector3(0.3f, 0f, 0f));

        // Facing the paper and clicking picks it up. Reading starts, the volume weight goes to 1,
        // the pickup clip plays and the taken event fires once. The next paper, worth 200, is
        // already under the spawn point. Two seconds later the first paper sits at the inspection
        // anchor.
        Face(player, first.transform.position);
        Host.Click();
        Assert.True(PaperInspector.IsReading && printer.sceneGlobalVolume.weight == 1f && taken == 1);
        Assert.Contains(printer.pickupSound, Object.FindObjectOfType<AudioSource>().played);
        var next = printer.spawnPoint.GetComponentsInChildren<PaperInspector>().Single(p => p != first);
        Assert.Equal(200, next.creditsToGive);
        Host.Run(2f);
        Assert.True(Vector3.Distance(first.transform.position, printer.sceneInspectionAnchor.position) < 0.01f);

        // A second click ends reading. Three seconds later the balance text shows 2300 + 100 =
        // 2400, and a second after that the stored balance matches it.
        Host.Click();
        Assert.False(PaperInspector.IsReading);
        Host.Run(3f);
        Assert.Equal("2400 CR", store.balanceText.text);
        Host.Run(1f);
        Assert.Equal(2400, store.currentBalance);

        // The next paper is still at the spawn point's origin when the antidote trigger is built.
        Assert.True(next.transform.localPosition.magnitude < 1e-3f);
        var trigger = Make("AntidoteTrigger", new Vector3(-3f, 1f, 0f));
        Box(trigger, Vector3.one, true);
        trigger.AddComponent<AntidoteTrigger>().printer = printer;
        var antidote = Make("Antidote_Vial", new Vector3(-3f, 5f, 0f));
        Box(antidote, Vector3.one * 0.2f);
        // The kinematic rigidbody lets Unity send trigger messages when the vial meets the trigger
        // box. The vial steps once at y 5, outside the trigger, before it is moved inside.
        antidote.AddComponent<Rigidbody>().isKinematic = true;
        Host.Step();
        antidote.transform.position = new Vector3(-3f, 1f, 0f);
        // Within 2.1 seconds of the vial entering, the second paper prints and moves out past 0.1
        // on the x axis.
        Host.Run(2.1f);
        Assert.Equal(2, printed);
        Assert.True(next.transform.localPosition.x > 0.1f);
    }
}
