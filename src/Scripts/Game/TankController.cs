/*
 * Init sets health to full (1), recreates the health event and stores the direction source, so
 * listeners must subscribe after Init. Damage subtracts the damage and raises the event with the
 * new health.
 */
using System;
using UnityEngine;

//Танк: параметры игрока, здоровье (доля от 0 до 1), движение по направлению джойстика
public class TankController : MonoBehaviour
{
    public float Speed = 5f;
    public PlayerParams PlayerParams;
    public Event<float> OnHealthChange;

    public Rigidbody rigidbody { get; private set; }
    public float health { get; private set; }
    public string Name { get { return PlayerParams.Name; } }

    private Func<Vector2> _direction;

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    public void Init(PlayerParams playerParams, int[] technologies, Func<Vector2> direction, bool isBot)
    {
        PlayerParams = playerParams;
        _direction = direction;
        OnHealthChange = new Event<float>();
        health = 1f;
    }

    public void Damage(float damage)
    {
        health -= damage;
        OnHealthChange.Invoke(health);
    }

    void FixedUpdate()
    {
        if (_direction == null)
            return;
        Vector2 direction = _direction();
        // Moves the transform in the XZ plane, with joystick y along z. In FixedUpdate, deltaTime
        // is the fixed step; for example, (1,0) at speed 5 and 0.02 s moves 0.1 units along x.
        // Nothing moves before Init.
        transform.position += new Vector3(direction.x, 0, direction.y) * Speed * Time.deltaTime;
    }
}
