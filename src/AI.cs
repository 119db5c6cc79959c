/*
 * Moves a character back and forth along a horizontal strip using a per-frame state machine, and
 * leaves the visible effects to the virtual On* hooks. Start seeds a random vitality and a
 * recovery threshold. Update then switches between Stop, where vitality refills up to the
 * threshold, and Move, where vitality drains while x bounces between the bounds. Touch interrupts
 * with a SayHello or Agitated reaction, which Update fires once before parking the state at Null.
 * OnAnimationComplete, wired to a Spine state, resumes Stop or Move when track 2 ends.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

public class AI : MonoBehaviour
{

    /// <summary>
    /// [Vitality]: 生命力
    /// 如果生命力低于生命力恢复警戒值，则生命力自然恢复
    /// 如果动了会扣生命力
    /// 只允许执行一种动作
    /// </summary>
    private float Vitality=100;
    private float VitalityRecover = 10;
    /// <summary>
    /// Vitality must reach this threshold before Stop turns into Move; it is re-rolled to 50–99 on
    /// each stop and set to 0 while moving.
    /// </summary>
    private float VitalityRecoverBounds;
    /// <summary>
    /// [Action]: 行动
    /// x轴表示左右，可接收正负方向
    /// </summary>
    public Vector2 Action=new Vector2(-20,0);
    /// <summary>
    /// [Position]: 位置
    /// x轴表示左右，可接收正数还是负数
    /// </summary>
    public Vector2 Position=new Vector2(-2000,-100);
    private Vector2 LeftBound = new Vector2(-2040, -100);
    private Vector2 RightBound = new Vector2(2000, -100);
    /// <summary>
    /// [Motion]: 动作
    /// [Stop]: 站着不动,生命值自然恢复
    /// [Move]: 正常移动，消耗生命值，到达边界后掉头
    /// [SayHello]/[Agitated]: 被触摸后的反应
    /// </summary>
    private AIMotion Motion;

    /// <summary>
    /// Endurance：耐性
    /// </summary>
    private float Endurance;
    private float EnduranceRecover=0.1f;

    /// <summary>
    /// Touch：触摸
    /// </summary>
    public virtual void Touch() {
        if(Motion == AIMotion.Agitated || Motion == AIMotion.SayHello) {        
            return;
        }
        // Endurance rises by one per touch while below 10, so quick touches from 0 give SayHello
        // five times and the sixth, reaching 6, gives Agitated.
        if(Endurance < 10) {
            Endurance++;
        }
        if(Endurance < 6) {
            Motion = AIMotion.SayHello;
        }
        else {
            Motion = AIMotion.Agitated;
        }
    }

    /// <summary>
    /// GetRandomNumber：随机数
    /// </summary>
    public static int GetRandomNumber() {
        // Seeds each Random from a fresh Guid hash so instances made in the same frame still
        // differ.
        return Guid.NewGuid().GetHashCode();
    }

    /// <summary>
    /// Start：开始
    /// </summary>
    public virtual void Start() {
        Vitality = new System.Random(GetRandomNumber()).Next(100);
        Endurance = 0;
        Motion = AIMotion.Stop;
        VitalityRecoverBounds = 50 + new System.Random(GetRandomNumber()).Next(50);
        Debug.Log(VitalityRecoverBounds);
    }

    /// <summary>
    /// Update：场景激活
    /// </summary>
    public virtual void Update() {
        if(Endurance > 0) {//耐性逐渐降低
            Endurance -= Time.deltaTime * EnduranceRecover;
        }
        switch(Motion) {
            case AIMotion.Stop://如果停止
                if(Vitality < VitalityRecoverBounds) {//小于活跃度边界恢复活跃度
                    Vitality += Time.deltaTime * VitalityRecover;
                }
                else {//或者重新转换动作状态
                    // Next(100) > 80 holds for 81–99, so about one move in five starts by
                    // reversing direction.
                    Action.x *= new System.Random(GetRandomNumber()).Next(100) > 80 ? -1 : 1;
                    Motion = AIMotion.Move;
                    // Zeroed so that, if a touch interrupts this move, OnAnimationComplete's
                    // threshold test sends the character back to Move.
                    VitalityRecoverBounds = 0;
                    OnMove();
                }
                break;
            case AIMotion.Move://如果开走
                // Moving costs 5 vitality per second and stops at 20; at speed 20 x changes by 60
                // units per second, and at a bound the direction flips instead of stepping.
                if(Vitality > 20) {
                    Vitality -= Time.deltaTime * 5;
                    if(Action.x > 0) {
                        if(Position.x < RightBound.x) {
                            Position.x += Time.deltaTime * Action.x * 3;
                        }
                        else {
                            Action.x *= -1;
                        }
                    }
                    else {
                        if(Position.x > LeftBound.x) {
                            Position.x += Time.deltaTime * Action.x * 3;
                        }
                        else {
                            Action.x *= -1;
                        }
                    }
                    OnMove(Position);
                }
                else {
                    Motion = AIMotion.Stop;
                    VitalityRecoverBounds = 50 + new System.Random(GetRandomNumber()).Next(50);
                    OnStop();
                }
                break;
            case AIMotion.SayHello:
                OnSayHello();
                // Null stops Update from replaying the reaction every frame until the track 2
                // animation completes.
                Motion = AIMotion.Null;
                break;
            case AIMotion.Agitated:
                OnAgitated();
                Motion = AIMotion.Null;
                break;
        }
    }

    public void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        // Only the reaction track ends Null; it is cleared, then vitality against the threshold
        // picks Move or Stop.
        if(Motion == AIMotion.Null && trackIndex == 2) {
            state.ClearTrack(2);
            if(Vitality >= VitalityRecoverBounds) {
                Motion = AIMotion.Move;
                OnMove();
            }
            else {
                Motion = AIMotion.Stop;
                OnStop();
            }
        }
    }

    public virtual void OnMove(Vector2 position) {
    }
    public virtual void OnMove() {
    }
    public virtual void OnStop() {
    }
    public virtual void OnSayHello() {
    }
    public virtual void OnAgitated() {
    }
}
