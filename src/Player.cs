/*
 * Controls the player's side-scrolling movement, jumping, health bar, hit flash, death and save
 * data. FixedUpdate applies horizontal velocity from the joystick or the A/D keys. Update runs the
 * jump logic and flashes the look red when health changes. At zero health it saves everything
 * through the pause menu and loads scene 1. Position and jump state go to PlayerData through
 * SaveSystem, and Start reads them back when a save file exists for the current game slot.
 * Animations run through PlayerAnims, whose _jump and _canLand flags gate walking and landing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
public class Player : ITakeDamage
{
    public ButtonHandler bh;
    public PlayerAnims pa;
    public HoldingItem hi;
    public ButtonDown bd;
    public PauseMenu pm;
    public PlayerEditor pe;
    private Rigidbody2D _rb;
    public Joystick _joystick;
    public Transform _groundCheck;
    public GameObject _healthBar;
    public LayerMask _whatIsGround;
    public float _speed, _jumpForce, _checkRadius, _jump, _preHealth;
    public bool _playMenu, _pc;
    public GameObject[] _moveButtons;
    [HideInInspector]
    public bool _isJumping, _facingRight, _isGrounded, _sprint;
    [HideInInspector]
    public int _jumpCount, _jumpCountValue;
    private float _moveInput;
    private int _newGame;
    private bool _pressed, _started;
    private void Start()
    {
        // In the play menu there is no physics setup and no saved data; only the hit-flash timer
        // starts.
        if (!_playMenu)
        {
            if (_pc)
            {
                for (int i = 0; i < _moveButtons.Length; i++)
                {
                    _moveButtons[i].SetActive(false);
                }
            }
            _facingRight = true;
            _newGame = Load._newGame;
            _jumpCount = _jumpCountValue;
            _rb = GetComponent<Rigidbody2D>();
            _jump = 0;
            if (System.IO.File.Exists(Application.persistentDataPath + "/Player" + _newGame + "/data"))
            {
                LoadPlayer();
            }
        }
        StartCoroutine(DelayHitFlash());
    }
    private void FixedUpdate()
    {
        if (!_playMenu)
        {
            Movement();
        }
    }
    private void Update()
    {
        _healthBar.GetComponent<Slider>().value = _health;
        TestJumping();
        // Any change in health, up or down, triggers the red flash, but only once _started is set
        // one second after Start, so values set while loading do not flash.
        if (_preHealth != _health && _started)
        {
            StartCoroutine(Hitted());
        }
        _preHealth = _health;
        if (_health <= 0)
        {
            Death();
        }
    }
    private IEnumerator DelayHitFlash()
    {
        yield return new WaitForSeconds(1);
        _started = true;
    }
    private IEnumerator Hitted()
    {
        Color _c = new Color(1, 0, 0);
        pe.ColorEverything(_c);
        yield return new WaitForSeconds(0.4f);
        pe.LoadLook();
    }
    private void Death()
    {
        pm.SaveEverything();
        SceneManager.LoadScene(1);
    }
    private void Movement()
    {
        _jump = 0;
        _isGrounded = Physics2D.OverlapCircle(_groundCheck.position, _checkRadius, _whatIsGround);
        // Right is tested first, so holding both directions moves right; Shift or _sprint raises
        // the multiplier from 1 to 1.5.
        if(_joystick.Horizontal >= 0.2f || Input.GetKey(KeyCode.D))
        {
            if(Input.GetKey(KeyCode.LeftShift) || _sprint)
            {
                _moveInput = 1.5f;
                if(!pa._jump)
                {
                    pa.Run();
                    // The axe held in item slot 5 is hidden while walking or running on the
                    // ground.
                    setAxe(false);
                }
            }
            else
            {
                _moveInput = 1;
                if (!pa._jump)
                {
                    pa.Walk();
                    setAxe(false);
                }
            }
        }
        else if(_joystick.Horizontal <= -0.2f || Input.GetKey(KeyCode.A))
        {
            if (Input.GetKey(KeyCode.LeftShift) || _sprint)
            {
                _moveInput = -1.5f;
                if (!pa._jump)
                {
                    pa.Run();
                    setAxe(false);
                }
            }
            else
            {
                _moveInput = -1;
                if (!pa._jump)
                {
                    pa.Walk();
                    setAxe(false);
                }
            }
        }
        else
        {
            _moveInput = 0;
            pa.StopWalk();
        }
        // Only the x velocity is set here; the y velocity from gravity or jumps is kept.
        _rb.velocity = new Vector2(_moveInput * _speed, _rb.velocity.y);
        if (!_facingRight && _moveInput > 0)
        {
            Flip();
        }
        else if(_facingRight && _moveInput < 0)
        {
            Flip();
        }
    }
    private void TestJumping()
    {
        _pressed = bd.buttonPressed;
        if (_pressed)
        {
            Jump();
        }
        if (!_playMenu)
        {
            if (_isGrounded)
            {
                // Landing refills _jumpCount, and the jump animation stops only once PlayerAnims
                // has set _canLand, 0.4 s after the jump began.
                _jumpCount = _jumpCountValue;
                _isJumping = false;
                if (pa._canLand)
                {
                    pa.StopJump();
                }
            }
            // While _jumpCount is positive, each Update sets an upward velocity and spends one
            // count.
            if (_jumpCount > 0)
            {
                _rb.velocity = Vector2.up * _jumpForce;
                _jumpCount--;
            }
            else if (_jump == 1 || ((Input.GetKey(KeyCode.Space)) && _jumpCount == 0 && _isGrounded == true))
            {
                pa.Jump();
                _rb.velocity = Vector2.up * _jumpForce;
            }
        }
    }
    public void Jump()
    {
        if (_jumpCount == 0 && _isGrounded == true)
        {
            pa.Jump();
            _rb.velocity = Vector2.up * _jumpForce;
        }
    }
    private void Flip()
    {
        _facingRight = !_facingRight;
        Vector3 _scaler = transform.localScale;
        _scaler.x *= -1;
        transform.localScale = _scaler;
    }
    public void SavePlayer()
    {
        SaveSystem.SavePlayer(this, _newGame);
    }
    public void LoadPlayer()
    {
        PlayerData _data = SaveSystem.LoadPlayer(_newGame);
        _jump = _data._jump;
        _jumpCount = _data._jumpCount;
        _isJumping = _data._isJumping;
        _isGrounded = _data._isGrounded;
        Vector3 _pos;
        _pos.x = _data._position[0];
        // One unit is added to the saved height, which places the player slightly above where it
        // was saved.
        _pos.y = _data._position[1] + 1.0f;
        _pos.z = _data._position[2];
        transform.position = _pos;
    }
    private void setAxe(bool active)
    {
        hi._holdingItems[5].transform.GetChild(0).gameObject.SetActive(active);
    }
}
[System.Serializable]
public class PlayerData
{
    public bool _isGrounded, _isJumping;
    public float[] _position;
    public float _jump;
    public int _jumpCount;

    public PlayerData(Player player)
    {
        _jump = player._jump;
        _jumpCount = player._jumpCount;
        _isJumping = player._isJumping;
        _isGrounded = player._isGrounded;
        // The position is stored as a plain float[3] of x, y and z, and LoadPlayer reads it back
        // in that order.
        _position = new float[3];
        _position[0] = player.transform.position.x;
        _position[1] = player.transform.position.y;
        _position[2] = player.transform.position.z;
    }
}
