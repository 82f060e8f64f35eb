using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class ItemTests : Scene
{
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    static readonly Vector3 Eye = V(0f, 1.6f, 0f);
    static Sprite Icon() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    static bool Anim(Animator a, string state) => a.GetCurrentAnimatorStateInfo(0).IsName(state);

    // Aims the camera (or turns the player) at a point, clicks, and lets the flight end.
    static void ClickAt(Camera cam, Vector3 point, float run = 0.5f)
    {
        cam.transform.rotation = Quaternion.LookRotation(point - cam.transform.position);
        Host.Click(); Host.Run(run);
    }
    static void ClickAt(AdvancedPlayerController player, Vector3 point) { Face(player, point); Host.Click(); Host.Run(0.5f); }

    static InventoryManager Inventory()
    {
        var go = Make("Inventory"); go.SetActive(false);
        var inv = go.AddComponent<InventoryManager>();
        inv.bigSlotIcon = Add<Image>("BigSlot", default, go.transform);
        inv.bigSlotRect = (RectTransform)inv.bigSlotIcon.transform;
        inv.bigSlotCanvasGroup = inv.bigSlotIcon.gameObject.AddComponent<CanvasGroup>();
        inv.smallSlotIcon = Add<Image>("SmallSlot", default, go.transform);
        inv.smallSlotRect = (RectTransform)inv.smallSlotIcon.transform;
        inv.smallSlotCanvasGroup = inv.smallSlotIcon.gameObject.AddComponent<CanvasGroup>();
        go.SetActive(true);
        return inv;
    }

    static Animator Hand() { var hand = Add<Animator>("Hand"); hand.gameObject.AddComponent<HandManager>(); return hand; }

    static PickableItem Pickable(string name, Vector3 position, bool active = true)
    {
        var go = Make(name, position); go.SetActive(active);
        Box(go, Vector3.one * 0.3f);
        var item = go.AddComponent<PickableItem>();
        item.itemName = name; item.itemIcon = Icon();
        return item;
    }

    static Transform HoldPoint(Camera cam, float x) => Make("Hold", V(x, -0.3f, 0.5f), cam.transform).transform;

    static Transform Target(string name, Vector3 position, bool tagged = false)
    {
        var go = Make(name, position);
        go.tag = tagged ? "Socket" : "Untagged";
        Box(go, Vector3.one * 0.3f);
        return Make("Target", V(0f, 0.2f, 0f), go.transform).transform;
    }

    static LeafGrab Leaf(Camera cam, Vector3 position, bool cut)
    {
        var item = Pickable("Leaf", position, false);
        var leaf = item.gameObject.AddComponent<LeafGrab>();
        leaf.playerCamera = cam; leaf.holdPoint = HoldPoint(cam, -0.3f); leaf.isCut = cut;
        item.gameObject.SetActive(true);
        return leaf;
    }

    [Fact]
    public void ClickingAnItemPutsItInTheInventory()
    {
        var inv = Inventory();
        var hand = Hand();
        MainCamera(Eye).gameObject.AddComponent<PlayerInteract>();
        var box = Pickable("Box", V(0f, 1.6f, 2f));
        box.friendHintIcon = Icon();
        box.targetHandPoseID = 2;
        int picked = 0;
        box.onItemPickedUp.AddListener(() => picked++);
        Host.Step(); Host.Click();
        Assert.True(picked == 1 && hand.GetInteger("PoseID") == 2);
        Assert.Same(box.itemIcon, inv.bigSlotIcon.sprite);
        Assert.Same(box.friendHintIcon, inv.smallSlotIcon.sprite);

        var leaf = Make("Leaf"); leaf.SetActive(false);
        inv.PickUpFriendItem(box.itemIcon, leaf);
        Host.Run(0.4f);
        Host.Tap(Key.Digit1);
        Assert.True(inv.activeSlot == 1 && leaf.activeSelf && !box.gameObject.activeSelf);
        Host.Tap(Key.Digit2);
        Assert.True(inv.activeSlot == 2 && !leaf.activeSelf && box.gameObject.activeSelf);

        inv.RemoveItem(leaf);
        Assert.Same(box.friendHintIcon, inv.smallSlotIcon.sprite);
        inv.ClearInventory();
        Host.Run(0.4f);
        Assert.False(inv.bigSlotRect.gameObject.activeSelf || inv.smallSlotRect.gameObject.activeSelf || inv.IsHoldingAnything());
    }

    [Fact]
    public void NothingIsPickedUpIntoAFullSlot()
    {
        var inv = Inventory();
        var cam = MainCamera(Eye);
        cam.gameObject.AddComponent<PlayerInteract>();
        var first = Pickable("Box", V(0f, 1.6f, 2f));
        var second = Pickable("Crate", V(1f, 1.6f, 2f));
        Host.Step(); Host.Click();
        ClickAt(cam, second.transform.position);
        Assert.Same(first.itemIcon, inv.bigSlotIcon.sprite);
    }

    // Scissors on the table and an uncut leaf beside them; the scissors are clicked into the hand.
    static ScissorsGrab Scissors(Camera cam, out LeafGrab leaf)
    {
        var item = Pickable("Scissors", V(0f, 1.6f, 2f), false);
        item.targetHandPoseID = 2;
        var scissors = item.gameObject.AddComponent<ScissorsGrab>();
        scissors.playerCamera = cam; scissors.holdPoint = HoldPoint(cam, 0.3f);
        scissors.blade1 = Make("Blade1", default, item.transform).transform;
        scissors.blade2 = Make("Blade2", default, item.transform).transform;
        scissors.audioSource = item.gameObject.AddComponent<AudioSource>();
        scissors.grabSound = Clip(); scissors.snipSound = Clip();
        leaf = Leaf(cam, V(1.5f, 1.6f, 2f), false);
        item.allowedFriends.Add(leaf.GetComponent<PickableItem>());
        item.gameObject.SetActive(true);
        Host.Step();
        ClickAt(cam, item.transform.position);
        return scissors;
    }

    [Fact]
    public void ScissorsArePickedUpCutTheLeafAndArePlaced()
    {
        ScissorsGrab.isHoldingScissors = false; LeafGrab.isHoldingLeaf = false;
        var inv = Inventory();
        var hand = Hand();
        var cam = MainCamera(Eye);
        var scissors = Scissors(cam, out var leaf);
        var played = scissors.audioSource.played;
        Assert.Equal(new[] { scissors.grabSound }, played);
        Assert.Same(scissors.holdPoint, scissors.transform.parent);
        Assert.True(inv.IsHoldingAnything() && hand.GetInteger("PoseID") == 2);

        ClickAt(cam, leaf.transform.position);
        Assert.Equal(scissors.snipSound, played[^1]);
        Assert.Same(leaf.holdPoint, leaf.transform.parent);
        Assert.True(!leaf.gameObject.activeSelf && leaf.isCut && LeafGrab.isHoldingLeaf);
        Assert.Same(leaf.GetComponent<PickableItem>().itemIcon, inv.smallSlotIcon.sprite);

        ClickAt(cam, V(0f, 5f, 0.1f));
        Assert.Equal(3, played.Count);

        var target = Target("ScissorsSocket", V(-1.5f, 1.6f, 2f));
        target.parent.gameObject.AddComponent<ScissorsSocket>().targetEmpty = target;
        ClickAt(cam, target.parent.position);
        Assert.Same(target, scissors.transform.parent);
        Assert.True(hand.GetInteger("PoseID") == 0 && inv.activeSlot == 1);
    }

    [Fact]
    public void ScissorsDoNotTakeAFriendThatIsNotAllowed()
    {
        Inventory();
        var cam = MainCamera(Eye);
        var stone = Pickable("Stone", V(-1.5f, 1.6f, 2f));
        var scissors = Scissors(cam, out _);
        ClickAt(cam, stone.transform.position);
        Assert.True(stone.transform.position == V(-1.5f, 1.6f, 2f) && stone.gameObject.activeSelf);
        Assert.Single(scissors.audioSource.played);
    }

    [Fact]
    public void CutLeafIsPickedUpAndPlacedInASocket()
    {
        LeafGrab.isHoldingLeaf = false;
        var inv = Inventory();
        var cam = MainCamera(Eye);
        var leaf = Leaf(cam, V(0f, 1.6f, 2f), true);
        var socket = Target("LeafSocket", V(1.5f, 1.6f, 2f), true).parent;
        Host.Step();
        inv.SwitchToSlot(1);

        ClickAt(cam, leaf.transform.position);
        Assert.Same(leaf.holdPoint, leaf.transform.parent);
        Assert.True(LeafGrab.isHoldingLeaf && inv.IsHoldingAnything());

        ClickAt(cam, socket.position);
        Assert.Same(socket, leaf.transform.parent);
        Assert.False(LeafGrab.isHoldingLeaf || inv.IsHoldingAnything());
    }

    [Fact]
    public void UncutLeafIsRefused()
    {
        LeafGrab.isHoldingLeaf = false;
        var inv = Inventory();
        var cam = MainCamera(Eye);
        var leaf = Leaf(cam, V(0f, 1.6f, 2f), false);
        Host.Step();
        inv.SwitchToSlot(1);
        ClickAt(cam, leaf.transform.position);
        Assert.True(leaf.transform.position == V(0f, 1.6f, 2f));
        Assert.False(LeafGrab.isHoldingLeaf || inv.IsHoldingAnything());
    }

    [Fact]
    public void GeckoRunsAwayIsCaughtAndPlaced()
    {
        var inv = Inventory();
        var cam = MainCamera(Eye);
        var go = Make("Gecko", V(0f, 0.5f, 8f)); go.SetActive(false);
        Box(Make("Body", default, go.transform), Vector3.one * 0.4f);
        var gecko = go.AddComponent<GeckoGrab>();
        gecko.playerCamera = cam; gecko.holdPoint = HoldPoint(cam, -0.3f);
        var anim = gecko.geckoAnimator = go.AddComponent<Animator>();
        gecko.headBone = Make("Head", V(0f, 0.1f, 0.2f), go.transform).transform;
        gecko.escapePath = new[] { Make("P1", V(2f, 0.5f, 8f)).transform, Make("P2", V(2f, 0.5f, 4f)).transform };
        go.AddComponent<PickableItem>();
        var target = Target("GeckoSocket", V(-1.5f, 1.6f, 2f));
        target.parent.gameObject.AddComponent<GeckoSocket>().targetEmpty = target;
        go.SetActive(true);
        Host.Run(0.1f);
        Assert.True(Anim(anim, "GekoBase"));
        Assert.True(Vector3.Dot(gecko.headBone.forward, (cam.transform.position - gecko.headBone.position).normalized) > 0.999f);

        cam.transform.position = V(0f, 1.6f, 5f);
        Host.Run(0.5f);
        Assert.True(Anim(anim, "GekoWalk"));
        Host.Run(2f);
        Assert.True(Vector3.Distance(V(2f, 0.5f, 4f), go.transform.position) < 0.1f);
        Assert.True(Anim(anim, "GekoBase"));

        ClickAt(cam, go.transform.position, 0.1f);
        Assert.True(Anim(anim, "GekoGrab"));
        Host.Run(0.4f);
        Assert.Same(gecko.holdPoint, go.transform.parent);
        Assert.True(inv.activeSlot == 1 && inv.IsHoldingAnything());

        ClickAt(cam, target.parent.position);
        Assert.Same(target, go.transform.parent);
        Assert.True(Anim(anim, "GekoBase") && !inv.IsHoldingAnything());
    }

    // A machine delivery box in front of the player, clicked into the hand; sockets "A" (machine), "B" (decoration).
    static BoxOpener MachineBox(AdvancedPlayerController player, out BoxSocket machineSocket, out BoxSocket decorSocket)
    {
        BoxGrab.isHoldingBox = false;
        var go = Make("Box", V(0f, 1.6f, 2f)); go.SetActive(false);
        Box(go, Vector3.one * 0.4f);
        var grab = go.AddComponent<BoxGrab>();
        grab.playerCamera = player.playerCamera.GetComponent<Camera>(); grab.holdPoint = player.holdPoint;
        go.AddComponent<PickableItem>();
        var opener = go.AddComponent<BoxOpener>();
        opener.machineInside = grab.hiddenItem = Make("Machine", default, go.transform);
        opener.progressCircle = Add<Image>("Progress");
        opener.pipeA = Make("PipeA"); opener.pipeB = Make("PipeB");
        go.SetActive(true);
        machineSocket = Socket(V(1.5f, 1.6f, 2f), BoxSocket.SocketType.Machine, "A");
        decorSocket = Socket(V(-1.5f, 1.6f, 2f), BoxSocket.SocketType.Decoration, "B");
        Host.Step();
        ClickAt(player, go.transform.position);
        return opener;
    }

    static BoxSocket Socket(Vector3 position, BoxSocket.SocketType type, string id)
    {
        var target = Target("Socket" + id, position);
        target.localPosition = Vector3.zero;
        target.parent.gameObject.AddComponent<MeshRenderer>();
        var socket = target.parent.gameObject.AddComponent<BoxSocket>();
        socket.allowedType = type; socket.slotID = id; socket.targetEmpty = target;
        return socket;
    }

    [Fact]
    public void DeliveryBoxIsPlacedAndOpened()
    {
        var inv = Inventory();
        var player = Player();
        var opener = MachineBox(player, out var socket, out _);
        var machine = opener.machineInside;
        Assert.Same(player.holdPoint, opener.transform.parent);
        Assert.True(inv.IsHoldingAnything() && socket.GetComponent<MeshRenderer>().enabled);

        ClickAt(player, socket.transform.position);
        Assert.Same(socket.targetEmpty, opener.transform.parent);
        Assert.Equal("A", opener.currentSlotID);
        Assert.False(inv.IsHoldingAnything() || socket.GetComponent<MeshRenderer>().enabled);

        Host.Press(Key.E); Host.Run(1f);
        Assert.InRange(opener.progressCircle.fillAmount, 0.4f, 0.6f);
        Host.Run(1.1f);
        Host.Release(Key.E);
        Assert.True(opener == null);
        Assert.True(machine.activeSelf && machine.transform.parent == null);
        Assert.True(opener.pipeA.activeSelf && !opener.pipeB.activeSelf);
    }

    [Fact]
    public void BoxRefusesTheWrongSocketAndLettingGoOfEResets()
    {
        Inventory();
        var player = Player();
        var opener = MachineBox(player, out var socket, out var wrong);
        ClickAt(player, wrong.transform.position);
        Assert.Same(player.holdPoint, opener.transform.parent);
        ClickAt(player, socket.transform.position);
        Host.Press(Key.E); Host.Run(1f);
        Host.Release(Key.E); Host.Step();
        Assert.False(opener.progressCircle.fillAmount > 0f || opener.progressCircle.gameObject.activeSelf);
        Host.Press(Key.E); Host.Run(1.5f);
        Host.Release(Key.E);
        Assert.True(opener != null);
    }

    // A cabinet flap holding an item; the player holds things low and right, off the crosshair.
    static QuickFlapDoor Cabinet(AdvancedPlayerController player, string name, Vector3 position, out FlyToPlayer item)
    {
        player.holdPoint.localPosition = V(0.3f, -0.3f, 0.5f);
        var flap = Make(name + "Flap", position + V(0f, 0f, -0.3f)); flap.SetActive(false);
        var door = flap.AddComponent<QuickFlapDoor>();
        var go = Make(name, default, Make(name + "Cabinet", position).transform);
        Box(go, Vector3.one * 0.2f);
        item = go.AddComponent<FlyToPlayer>();
        door.itemInside = go;
        flap.SetActive(true);
        return door;
    }

    // A wall holder beside the player; its item sits in front of its right half.
    static ItemSlot Holder()
    {
        var go = Make("Holder", V(1.5f, 1.6f, 2.5f));
        Box(go, V(0.6f, 0.6f, 0.05f));
        var slot = go.AddComponent<ItemSlot>();
        slot.targetPoint = Make("Point", V(0.2f, 0f, -0.15f), go.transform).transform;
        return slot;
    }

    static readonly Vector3 HolderLeft = V(1.3f, 1.6f, 2.5f);

    [Fact]
    public void CabinetItemFliesToThePlayerToASlotAndBack()
    {
        var player = Player();
        var door = Cabinet(player, "Antidote", V(0f, 1f, 3f), out var item);
        var cabinet = item.transform.parent.position;
        var slot = Holder();
        Host.Step();
        Assert.False(item.gameObject.activeSelf);

        door.TriggerDoor(); Host.Run(0.2f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), door.transform.localRotation) < 1f);
        Assert.True(item.gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.Same(player.holdPoint, item.transform.parent);

        ClickAt(player, HolderLeft);
        Assert.Same(slot.targetPoint, item.transform.parent);
        Assert.True(slot.hasItem);

        ClickAt(player, item.transform.position);
        Assert.Same(player.holdPoint, item.transform.parent);
        Assert.False(slot.hasItem);

        Host.Click(1); Host.Run(0.5f);
        Assert.False(item.gameObject.activeSelf);
        Assert.True((cabinet - item.transform.position).magnitude < 1e-3f);
    }

    [Fact]
    public void FullSlotTakesNoOtherItem()
    {
        var player = Player();
        var first = Cabinet(player, "First", V(0f, 1f, 3f), out var a);
        var second = Cabinet(player, "Second", V(-1f, 1f, 3f), out var b);
        var slot = Holder();
        Host.Step();
        first.TriggerDoor(); Host.Run(0.7f);
        ClickAt(player, HolderLeft);
        second.TriggerDoor(); Host.Run(0.7f);
        ClickAt(player, HolderLeft);
        Assert.Same(slot.targetPoint, a.transform.parent);
        Assert.True(b.IsWithPlayer());
    }
}
