/*
 * While layer 0 is in Player_idle, roughly once per second of idle time this clears both triggers
 * and draws a random number from 0 to 4. A 0 fires BlinkAnim, a 1 fires LookAnim, and anything
 * else fires nothing.
 */
using UnityEngine;

public class AutoAnim : StateMachineBehaviour
{
    private string[] _animTriggers =
    {
        "BlinkAnim",
        "LookAnim"
    };

    private float _animTimer;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Player_idle"))
        {
            // _animTimer starts at 0, so the first idle update already draws; it only counts down
            // while idle, so the remaining time is kept across other states.
            if (_animTimer <= 0f)
            {
                RandomAnim(animator);
                _animTimer = 1f;
            }
            else
            {
                _animTimer -= Time.deltaTime;
            }
        }
    }

    private void RandomAnim(Animator animator)
    {
        int randomNumber = new System.Random().Next(5);
        animator.ResetTrigger(_animTriggers[1]);
        animator.ResetTrigger(_animTriggers[0]);
        
        if (randomNumber <= 1)
        {
            string trigger = _animTriggers[randomNumber];
            animator.SetTrigger(trigger);
        }
    }
}
