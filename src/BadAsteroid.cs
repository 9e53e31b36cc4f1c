/*
 * Drives one mouse-controlled object that is active only during its own timed turn.
 * CountDownForTurnEnd first activates it and shows a six-second countdown. It then drains the time
 * gauge over TURN_DURATION, deactivates the object and hands control to AsteroidManager. Whether
 * the time gauge is enabled serves as the shared "active" state: Move reads it every physics step,
 * while Confine clamps the position every frame. Collisions with Ammo tag the ammo with hit data,
 * and AddScore updates the displayed score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BadAsteroid : MonoBehaviour
{
    /// <summary>
    /// Seconds the gauge takes to drain after "GO!!!"; the countdown adds six seconds before it.
    /// </summary>
    public const float TURN_DURATION = 15f;
    public Transform boundingBox;
    public Text scoreText, turnAnnouncementText;    
    public Image timeGauge;

    Rigidbody2D rb;
    /// <summary>
    /// 'new' hides the inherited Component.collider member.
    /// </summary>
    new Collider2D collider;
    SpriteRenderer spriteBoundingBox;
    public int score { get; set; }
    float speed = 10f;

    private void Awake()
    {
        Cursor.lockState = CursorLockMode.Locked;

        rb = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();
        // Relies on the parent's second child carrying a SpriteRenderer; otherwise Activate and
        // DeActivate throw on null.
        spriteBoundingBox = transform.parent.GetChild(1).GetComponent<SpriteRenderer>();

        // Starts inactive until a turn coroutine calls Activate.
        DeActivate();
    }

    private void Update()
    {
        Confine();
    }

    private void FixedUpdate()
    {
        Move();
    }

    /// <summary>카운트 다운을 시작합니다. </summary>
    public IEnumerator CountDownForTurnEnd()
    {
        // Activating before the countdown enables the gauge, so Move already applies mouse input
        // during the countdown.
        Activate();

        turnAnnouncementText.enabled = true;
        turnAnnouncementText.text = gameObject.name + "'s Turn in 5...";
        yield return new WaitForSeconds(1f);
        turnAnnouncementText.text = gameObject.name + "'s Turn in 4...";
        yield return new WaitForSeconds(1f);
        turnAnnouncementText.text = gameObject.name + "'s Turn in 3...";
        yield return new WaitForSeconds(1f);
        turnAnnouncementText.text = gameObject.name + "'s Turn in 2...";
        yield return new WaitForSeconds(1f);
        turnAnnouncementText.text = gameObject.name + "'s Turn in 1...";
        yield return new WaitForSeconds(1f);
        turnAnnouncementText.text = gameObject.name + " GO!!!";
        yield return new WaitForSeconds(1f);
        turnAnnouncementText.enabled = false;

        float t = 0f;

        while (t < TURN_DURATION)
        {
            // This equals 1 - t/15, so at t = 7.5 the gauge is half full.
            timeGauge.fillAmount = Mathf.Lerp(1f, 0f, Mathf.InverseLerp(0f, TURN_DURATION, t));
            t += Time.deltaTime;
            yield return null;
        }

        DeActivate();

        // Runs only after DeActivate, so the next object's turn starts with this one frozen.
        AsteroidManager.instance.Next();
    }

    void DeActivate()
    {
        timeGauge.fillAmount = 0f;
        timeGauge.enabled = false;

        collider.enabled = false;
        spriteBoundingBox.enabled = false;
    }

    void Activate()
    {
        timeGauge.fillAmount = 1f;
        timeGauge.enabled = true;

        spriteBoundingBox.enabled = true;
        collider.enabled = true;
    }

    private void Move()
    {
        // An enabled gauge marks this object's active turn; otherwise it is held still.
        if(timeGauge.enabled)
            rb.velocity = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * speed;
        else
            rb.velocity = Vector2.zero;
    }

    private void Confine()
    {
        // Clamps to ±2.5 × the box scale; a box x scale of 2 keeps x within [-5, 5].
        transform.localPosition = new Vector2(Mathf.Clamp(transform.localPosition.x, boundingBox.localScale.x * -2.5f, boundingBox.localScale.x * 2.5f),
                                              Mathf.Clamp(transform.localPosition.y, boundingBox.localScale.y * -2.5f, boundingBox.localScale.y * 2.5f));
    }

    private void OnCollisionEnter2D(Collision2D _other)
    {
        // Ammo에 맞았을 때 
        if (_other.collider.tag == "Ammo")
        {
            Ammo ammo = _other.gameObject.GetComponent<Ammo>();

            // 발사체가 맞은 좌표 (y) 
            ammo.hitScreenY = Camera.main.WorldToScreenPoint(transform.position).y;

            // 이 소행성을 저격한 소행성 필드는 이 소행성이 됨 
            if (!ammo.badAsteroid)
                ammo.badAsteroid = this;

            // Projectile 레이어로 변경 
            ammo.gameObject.layer = LayerMask.NameToLayer("Projectile");

            // Projectile 태그로 변경 
            ammo.gameObject.tag = "Projectile";
        }
    }

    public void AddScore(int _score)
    {
        // 턴 종료 후 획득한 점수면 반영 X 
        if (turnAnnouncementText.enabled)
            return;

        score += _score;
        // Pads to four digits, e.g. 42 shows as "0042".
        scoreText.text = $"{transform.name}: {score.ToString("0000")}";
    }


}
