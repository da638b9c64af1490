/*
 * Homing projectile that turns toward and moves to its assigned target each frame. On touching an
 * Enemy-tagged collider it deals damage, spawns a short-lived effect and removes itself; losing
 * the target also removes it.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public int damage = 10;
    public float speed = 10f;

    private GameObject target;
    public GameObject exploreEffect;

    public void SetTarget(GameObject _target)
    {
        target = _target;
    }

    private void Update()
    {
        // A destroyed target compares equal to null in Unity, so the bullet removes itself instead
        // of flying on.
        if (target == null)
        {
            BulletDestroy();
            return;
        }

        transform.LookAt(target.transform);
        transform.Translate(Vector3.forward * speed*Time.deltaTime);
    }

    private void BulletDestroy()
    {
        Destroy(Instantiate(exploreEffect, transform.position, transform.rotation), 1f);
        Destroy(gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag=="Enemy")
        {
            other.GetComponent<EnemyController>().MakeDamage(damage);
            BulletDestroy();
        }
    }
}
