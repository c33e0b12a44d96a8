/*
 * Turns the number of stones the player has inserted into staged unlocks for a room. On Start it
 * shows the inserted stones on their slots. CheckSlotProgress then plays the matching light
 * animation and unlocks by count: half light at two stones, computer and full light from three,
 * water from four, fuel from five, laser from six and both doors from nine. Each unlock has a
 * flag, so repeated checks trigger it only once per controller.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;

public class SlotsController: MonoBehaviour {
    [SerializeField]
    Door door1;
    [SerializeField]
    Door door2;
    [SerializeField]
    LaserFlicker laser;
    [SerializeField]
    Computer myComputer;
    [SerializeField]
    GameObject lightsRoot;

    [SerializeField]
    Color32 halfLightColor;
    [SerializeField]
    Color32 fullLightColor;

    [SerializeField]
    StoneSlot[] slots;

    [SerializeField]
    GameChunk room1Chunk;
    [SerializeField]
    GameChunk room2Chunk;
    [SerializeField]
    GameChunk room3Chunk;

    [SerializeField]
    GameObject water;
    [SerializeField]
    GameObject fuel;

    /// <summary>
    /// One-shot flags for the unlocks; all start false with the component.
    /// </summary>
    bool computerEnabled = false;
	bool isDoorOpened = false;
    bool waterEnabled = false;
    bool fuelEnabled = false;
    bool enabledLaser = false;

    // Use this for initialization
    void Start ()
    {
        LoadSlotStates();
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void ActivateSlot(StoneSlot slot)
    {
        Debug.Log(slot.gameObject.name);
    }

    private void LoadSlotStates()
    {
        // Slot i shows a stone when PlayerData marks stone i as inserted, so slots must be ordered
        // like that array.
        for(int i =0; i < PlayerData.instance.stoneInstered.Length; ++i)
        {
            if (PlayerData.instance.stoneInstered[i])
            {
                slots[i].ShowStoneOnLevel();
            }
        }

        CheckSlotProgress();
    }

    void EnableComp()
    {
        if (!computerEnabled)
        {
            EnableLight();
            myComputer.triggerEnabled = true;
            myComputer.EnableComputer();
            computerEnabled = true;
        }
    }

    public void CheckSlotProgress()
    {
        var stoneCount = PlayerData.instance.insertedStoneCount;

        lightsRoot.animation.Stop();
        // Stopping first and then queueing the clip named from the count, such as "slot4Anim" for
        // four stones, replays the animation for the current count.
        lightsRoot.animation.Play("slot" + stoneCount + "Anim", AnimationPlayMode.Queue);

        // Two stones give only the half light. From three on, EnableComp applies the full light
        // instead, and the half light is not applied again.
        if (stoneCount == 2)
        {
            EnableHalfLight();
        }
        else if (stoneCount >= 3)
        {
            EnableComp();
        }
        if (stoneCount >= 4)
        {
            EnableWater();
        }
        if (stoneCount >= 5)
        {
            EnableFuel();
        }
        if (stoneCount >= 6)
        {
            EnableLaser();
        }
        if (stoneCount >= 9)
        {
            OpenDoors();
        }
    }

    public void OpenDoors()
    {
        if (!isDoorOpened)
        {
            door1.OpenDoor();
            door2.OpenDoor();
            isDoorOpened = true;
        }
    }

    public void EnableWater()
    {
        if (!waterEnabled)
        {
            waterEnabled = true;
            water.SetActive(true);
        }
    }

    public void EnableFuel()
    {
        if (!fuelEnabled)
        {
            fuelEnabled = true;
            fuel.SetActive(true);
        }
    }

    public void EnableLaser()
    {
        if (!enabledLaser)
        {
            enabledLaser = true;
            laser.AwakeLaser();
        }
    }

    public void EnableHalfLight()
    {
        // Tweens the first room's solidColor to the half colour over two seconds.
        HOTween.To(room1Chunk, 2f, new TweenParms().Prop("solidColor", (Color)halfLightColor).Ease(EaseType.EaseInOutBack));
    }

    public void EnableLight()
    {
        HOTween.To(room1Chunk, 2f, new TweenParms().Prop("solidColor", (Color)fullLightColor).Ease(EaseType.EaseInOutBack));
        HOTween.To(room2Chunk, 2f, new TweenParms().Prop("solidColor", (Color)fullLightColor).Ease(EaseType.EaseInOutBack));
    }
}
