/*
 * Binds the wandering AI to a UI element with two Spine skeletons, slot 0 for standing animations
 * and slot 1 for walking, and each hook shows one and hides the other by setting alpha. Start
 * randomises x, movement is written to the RectTransform, and a touch raises onEvent with gameUnit
 * when EventTip is shown or falls through to the base reaction otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
public class AI_WBuild : AI
{
    public delegate void OnEvent(GameUnit gameUnit);
    public OnEvent onEvent;
    public SkeletonGraphic[] SpineList;
    public List<string>[] MotionList;
    public GameUnit gameUnit;
    public GameObject EventTip;
    public override void Start()
    {
        Position = gameObject.GetComponent<RectTransform>().anchoredPosition;
        //随机生成一个位置
        Position.x=new System.Random(GetRandomNumber()).Next(4000) - 2000;
        gameObject.GetComponent<RectTransform>().anchoredPosition = Position;
        transform.GetComponent<Button>().onClick.AddListener(Touch);
        SpineList[0].AnimationState.SetAnimation(0, "idle", true);
        // Subscribed on slot 0 because tap and blackline play on its track 2, whose completion
        // ends the base Null state.
        SpineList[0].AnimationState.Complete += OnAnimationComplete;
        base.Start();
    }

    public override void OnMove(Vector2 position)
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition = position;
        //根据方向进行调整左右朝向
        SpineList[1].Skeleton.FlipX = Action.x < 0;
    }
    public override void OnMove() {
        SpineList[1].color = new UnityEngine.Color(1, 1, 1, 1);
        SpineList[0].color = new UnityEngine.Color(1, 1, 1, 0);
    }
    public override void OnStop()
    {
        // Restarts walkr on the hidden walker and queues idle then blink on track 1 of the visible
        // stander.
        SpineList[1].AnimationState.SetAnimation(0, "walkr", true);
        SpineList[1].color = new UnityEngine.Color(1, 1, 1, 0);
        SpineList[0].color = new UnityEngine.Color(1, 1, 1, 1);
        SpineList[0].AnimationState.AddAnimation(1, "idle",false,0);
        SpineList[0].AnimationState.AddAnimation(1, "blink", false,0);
    }
    public override void OnSayHello()
    {
        SpineList[1].color = new UnityEngine.Color(1, 1, 1, 0);
        SpineList[0].color = new UnityEngine.Color(1, 1, 1, 1);
        SpineList[0].AnimationState.AddAnimation(2, "tap", false,0);
    }
    public override void OnAgitated()
    {
        SpineList[1].color = new UnityEngine.Color(1, 1, 1, 0);
        SpineList[0].color = new UnityEngine.Color(1, 1, 1, 1);
        SpineList[0].AnimationState.AddAnimation(2, "blackline", false,0);
    }
    public override void Touch() {
        if(EventTip.activeSelf) {
            if(onEvent != null) {
                onEvent(gameUnit);
            }
        }
        else {
            base.Touch();
        }
    }

    public void OnTipClick() {
        if(onEvent!=null)
        {
            onEvent(gameUnit);
        }
    }
}
