/*
 * A projectile that does nothing until Throw. After that it moves every frame, damages the first
 * CharLife root it touches that is not the thrower, and plays an explosion.
 */
using UnityEngine;

public class MagicBall : MonoBehaviour {

    [SerializeField]
    private GameObject goExplosion;
    [SerializeField]
    private GameObject[] gosSheres;

    [SerializeField]
    private float _damage = 10;
    [SerializeField]
    private Vector3 _direction = Vector3.forward;
    [SerializeField]
    private float _speed = 1;
    bool isThrow = false;
    float lastTime = 0f;
    float timeDestroy = 10;
    Transform _self;
    bool _isAccessTrigger;

    void StateGos(bool state)
    {
        foreach(var item in gosSheres)
        {
            item.SetActive(false);
        }
    }

    void Update()
    {
        if (isThrow)
        {
            // Translate defaults to Space.Self, so _direction is read along the ball's own axes.
            transform.Translate(_direction * Time.deltaTime * _speed);
        }

        // lastTime counts from spawn, not from Throw: a ball held for 2 s and thrown with lifeTime
        // 10 is destroyed about 8 s after the throw.
        lastTime += Time.deltaTime;

        if(lastTime >= timeDestroy)
        {
            Destroy(gameObject);
        }
    }

    public void Throw (Vector3 direction, float speed, Transform self, float lifeTime)
    {
        _direction = direction;
        _speed = speed;
        isThrow = true;
        timeDestroy = lifeTime;
        _self = self;
        _isAccessTrigger = true;
    }

    void OnTriggerEnter (Collider collision)
    {
        // _isAccessTrigger stays false until Throw, so a held ball ignores contacts.
        if ((collision.transform.root != _self)&&(_isAccessTrigger))
        {
            var charLife = collision.transform.root.GetComponent<CharLife>();

            if(charLife)
            {
                charLife.TakeDamage(_damage, _self.gameObject, 0.3f);
            }

            Explosion();
            Destroy(gameObject, 5f);
        }
    }

    void Explosion()
    {
        // Turning off the collider stops further hits; the object itself is destroyed 5 s after
        // the hit.
        GetComponent<SphereCollider>().enabled = false;
        StateGos(false);
        goExplosion.SetActive(true);
    }
}
