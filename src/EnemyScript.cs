/*
 * Runs a walking enemy that inherits its health from ITakeDamage. FixedUpdate samples ground, wall
 * and player overlaps and applies horizontal velocity from _moveInput, and Update reacts to those
 * flags. It flashes red when health changes and dies at zero or below, jumps at walls while
 * grounded, and chases the player's x when close. Otherwise it wanders through a self-repeating
 * Idle coroutine. Speed is rerolled every four seconds, and touching the player deals 5 damage
 * with a three-second cooldown.
 */
using System.Collections;
using UnityEngine;

public class EnemyScript : ITakeDamage
{
    public HoldingItem hi;
    public Transform
        _groundCheck,
        _wallCheck;
    public LayerMask
        _whatIsGround,
        _whatIsPlayer;
    public float
        _checkRadiusGround,
        _checkRadiusWall,
        _checkRadiusPlayer,
        _jumpForce;

    Vector3
        _pos,
        _prePos;
    GameObject _player;
    Rigidbody2D _rb;
    bool
        _isGrounded,
        _isAtWall,
        _nearPlayer,
        _canIdle,
        _canHit;
    float
        _moveInput,
        _speed;
    int
        _preHealth;

    void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _player = GameObject.FindGameObjectWithTag("Player");
        _canIdle = true;
        _canHit = true;
        _speed = UnityEngine.Random.Range(3f, 5f);
    }
    private void Start()
    {
        StartCoroutine(speed());
    }
    void FixedUpdate()
    {
        // The player check reuses the ground-check point, with its own radius.
        _isGrounded = Physics2D.OverlapCircle(_groundCheck.position, _checkRadiusGround, _whatIsGround);
        _isAtWall = Physics2D.OverlapCircle(_wallCheck.position, _checkRadiusWall, _whatIsGround);
        _nearPlayer = Physics2D.OverlapCircle(_groundCheck.position, _checkRadiusPlayer, _whatIsPlayer);

        // Only x is driven here; y is left to gravity and Jump.
        _rb.velocity = new Vector2(_moveInput * _speed, _rb.velocity.y);
    }
    void Update()
    {
        if (_preHealth != _health)
        {
            StartCoroutine(ChangeColor());
            if (_health <= 0)
            {
                Destroy(gameObject);
            }
        }
        _preHealth = _health;

        if (_isAtWall)
        {
            Jump();
        }

        if (_nearPlayer)
        {
            _pos = transform.position;
            // _pos is only refreshed while the player is near. An unchanged position between
            // frames nudges the enemy up by 0.001.
            if (_prePos == _pos)
            {
                Vector3 newPos = transform.position;
                newPos.y += 0.001f;
                transform.position = newPos;
            }
            // Equal x values stop the walk.
            if (_player.transform.position.x > transform.position.x)
            {
                walk(1);
            }
            else if (_player.transform.position.x < transform.position.x)
            {
                walk(-1);
            }
            else
            {
                walk(0);
            }
        }
        else if (_canIdle)
        {
            // _canIdle keeps a second Idle loop from starting while one is still waiting.
            StartCoroutine(Idle());
        }
        _prePos = _pos;
    }

    void walk(float moveInput)
    {
        _moveInput = moveInput;
    }
    void Jump()
    {
        if (_isGrounded)
        {
            // Setting the whole velocity also clears horizontal speed until the next FixedUpdate.
            _rb.velocity = Vector2.up * _jumpForce;
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player" && _canHit)
        {
            ITakeDamage playerHealth = collision.gameObject.GetComponent<ITakeDamage>();
            if (playerHealth != null)
            {
                // The cooldown starts before damage is dealt, so a long contact hits at most once
                // every three seconds.
                StartCoroutine(Hitted());
                playerHealth.TakeDamage(5);
            }
        }
    }
    IEnumerator Hitted()
    {
        _canHit = false;
        yield return new WaitForSeconds(3);
        _canHit = true;
    }
    IEnumerator ChangeColor()
    {
        Color col = GetComponent<SpriteRenderer>().color;
        // The original red is kept and restored after 0.3 seconds.
        float red = col.r;
        col.r = 1;
        GetComponent<SpriteRenderer>().color = col;
        yield return new WaitForSeconds(0.3f);
        col.r = red;
        GetComponent<SpriteRenderer>().color = col;
    }
    IEnumerator speed()
    {
        // Reschedules itself, so it runs for the enemy's whole life.
        yield return new WaitForSeconds(4);
        _speed = UnityEngine.Random.Range(3f, 5f);
        StartCoroutine(speed());
    }
    IEnumerator Idle()
    {
        _canIdle = false;
        yield return new WaitForSeconds(2);
        // Random.Range(0, 5) gives 0 to 4, so right and left each have a 1 in 5 chance and
        // stopping has 3 in 5.
        int rand = Random.Range(0, 5);
        if (rand == 1)
        {
            walk(1);
        }
        else if (rand == 0)
        {
            walk(-1);
        }
        else
        {
            walk(0);
        }
        // Freed before the next loop starts, so that the next loop holds it again.
        _canIdle = true;
        // The loop ends once the player is near, and Update starts it again after the player
        // leaves.
        if (!_nearPlayer)
        {
            StartCoroutine(Idle());
        }
    }

}
