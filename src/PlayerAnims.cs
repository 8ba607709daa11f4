/*
 * Drives the player's Animator through boolean parameters named in _anims, where each index stands
 * for a fixed animation used here and by Player. An idle gesture is rolled every five seconds
 * while the player is not jumping. Jumps set flags that Player checks for landing. Tool swings
 * show and hide the item in the matching HoldingItem slot on timers, then clear their busy flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAnims : MonoBehaviour
{
    /// <summary>
    /// Index order matters: methods address parameters by position, so inserting a name shifts
    /// every animation after it.
    /// </summary>
    private string[] _anims = {"ShootStone", "RoleEyes", "Blink", "Run", "Walk", "Jump", "Axe", "PickAxe", "Sword"};
    public HoldingItem hi;
    public Animator _anim;
    public bool _mainMenu;
    private float _randAnim;
    private Vector3 _playersStartPosition;
    [HideInInspector]
    public bool _jump, _canLand, _tree, _block, _sword;
    private bool _start;
    public void Start()
    {
        if(_mainMenu)
        {
            // The start position is recorded only for the main menu; elsewhere
            // TransformToNormalPosition moves the player to Vector3.zero.
            _playersStartPosition = transform.position;
        }
        _start = true;
    }
    public void TransformToNormalPosition()
    {
        transform.position = _playersStartPosition;
    }
    void Update()
    {
        // StartAnim clears _start at once, so only one idle timer runs at a time; Idle sets it
        // again five seconds later.
        if (_start && !_jump)
            StartCoroutine(StartAnim());
    }
    /// <summary>
    /// Clears every parameter and then sets only index c, so the chosen animation replaces any
    /// running one.
    /// </summary>
    void AnimSetBoolFalse(int c)
    {
        for (int i = 0; i < _anims.Length; i++)
        {
            _anim.SetBool(_anims[i], false);
        }
        _anim.SetBool(_anims[c], true);
    }
    public void Idle()
    {
        _start = true;
        // The integer overload returns 0 to 9, so 9 shoots stones, 0 or 1 rolls the eyes, 5 or 6
        // blinks, and any other roll does nothing.
        _randAnim = UnityEngine.Random.Range(0, 10);
        if (!_jump)
        {
            if(_randAnim > 8)
            {
                ShootStones();
            }
            else if(_randAnim < 2)
            {
                RoleEyes();
            }
            else if(_randAnim == 5 || _randAnim == 6)
            {
                Blink();
            }
        }
    }
    public void ShootStones()
    {
        _anim.SetBool(_anims[0], true);
        StartCoroutine(StopStoneShooting());
    }
    public void RoleEyes()
    {
        _anim.SetBool(_anims[1], true);
        StartCoroutine(StopEyeRoll());
    }
    public void Blink()
    {
        _anim.SetBool(_anims[2], true);
        StartCoroutine(StopBlink());
    }
    public void Walk()
    {
        // Walk and Run clear the stone-shooting flag and each other's flag, but leave eye-roll and
        // blink running.
        _anim.SetBool(_anims[0], false);
        _anim.SetBool(_anims[3], false);
        _anim.SetBool(_anims[4], true);
    }
    public void Run()
    {
        _anim.SetBool(_anims[0], false);
        _anim.SetBool(_anims[4], false);
        _anim.SetBool(_anims[3], true);
    }
    /// <summary>
    /// _jump blocks idle starts and walk changes in Player. _canLand is set 0.4 s later so landing
    /// does not stop the jump on its first frame.
    /// </summary>
    public void Jump()
    {
        _jump = true;
        AnimSetBoolFalse(5);
        StartCoroutine(StartJump());
    }
    /// <summary>
    /// The axe object in slot 5 appears 0.3 s into the swing and disappears at 1 s, when _tree
    /// clears.
    /// </summary>
    public void AxeAnim()
    {
        _tree = true;
        AnimSetBoolFalse(6);
        StartCoroutine(HitTree());
        StartCoroutine(StopAxeAnim());
    }
    public void PickAxeAnim()
    {
        _block = true;
        AnimSetBoolFalse(7);
        StartCoroutine(StopPickAxeAnim());
    }
    /// <summary>
    /// The sword in slot 6 shows from 0.3 s to 0.7 s, after which _sword clears.
    /// </summary>
    public void SwordAnim()
    {
        _sword = true;
        AnimSetBoolFalse(8);
        StartCoroutine(HitEnemy());
        StartCoroutine(StopSwordAnim());
    }
    public void StopWalk()
    {
        _anim.SetBool(_anims[4], false);
        _anim.SetBool(_anims[3], false);
    }
    public void StopJump()
    {
        _anim.SetBool(_anims[5], false);
        _jump = false;
        // Resetting _canLand means the next landing waits for a new StartJump timer.
        _canLand = false;
    }
    IEnumerator StopStoneShooting()
    {
        yield return new WaitForSeconds(2.1f);
        _anim.SetBool(_anims[0], false);
    }
    IEnumerator StopEyeRoll()
    {
        yield return new WaitForSeconds(3f);
        _anim.SetBool(_anims[1], false);
    }
    IEnumerator StopBlink()
    {
        yield return new WaitForSeconds(1.4f);
        _anim.SetBool(_anims[2], false);
    }
    IEnumerator StopAxeAnim()
    {
        yield return new WaitForSeconds(1);
        _anim.SetBool(_anims[6], false);
        hi._holdingItems[5].transform.GetChild(0).gameObject.SetActive(false);
        _tree = false;
    }
    IEnumerator StopPickAxeAnim()
    {
        yield return new WaitForSeconds(0.8f);
        _anim.SetBool(_anims[7], false);
        _block = false;
    }
    IEnumerator StopSwordAnim()
    {
        yield return new WaitForSeconds(0.7f);
        _anim.SetBool(_anims[8], false);
        hi._holdingItems[6].transform.GetChild(0).gameObject.SetActive(false);
        _sword = false;
    }
    IEnumerator HitTree()
    {
        yield return new WaitForSeconds(0.3f);
        hi._holdingItems[5].transform.GetChild(0).gameObject.SetActive(true);
    }
    IEnumerator HitEnemy()
    {
        yield return new WaitForSeconds(0.3f);
        hi._holdingItems[6].transform.GetChild(0).gameObject.SetActive(true);
    }
    IEnumerator StartAnim()
    {
        _start = false;
        yield return new WaitForSeconds(5f);
        Idle();
    }
    IEnumerator StartJump()
    {
        yield return new WaitForSeconds(0.4f);
        _canLand = true;
    }
}
