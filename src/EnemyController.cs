/*
 * Moves an enemy along the shared waypoint array one point at a time and shows its health on a
 * slider. It removes itself when health runs out, or when it passes the last waypoint, which also
 * reports a loss through ResultUI. Each removal decrements EnemyManager's live count, which the
 * spawner waits on between waves.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour
{
    public float moveSpeed = 20;
    public int hp = 20;
    private Transform[] positions;
    private int posindex;
    private int totalHP;
    public Slider hpslider;
    public GameObject explodeEffect;
    public GameObject damageEffect;

    private void Start()
    {
        positions = WayController.positions;
        // totalHP keeps the starting hp, so the slider starts at a ratio of 1.
        totalHP = hp;
        hpslider.value = (float)hp / totalHP;
    }

    private void Update()
    {
        Move();
    }

    private void Move()
    {
        if (posindex >= positions.Length)
        {
            return;
        }
        if (transform.position!=positions[posindex].position)
        {
            transform.position = Vector3.MoveTowards(transform.position, positions[posindex].position,
            moveSpeed*Time.deltaTime);
        }
        if (transform.position == positions[posindex].position)
        {
            // Clamping to positions.Length lets the index reach one past the last waypoint, which
            // the next check treats as reaching the end.
            posindex = Mathf.Clamp(posindex + 1, 0, positions.Length);
        }
        if(posindex==positions.Length)
        {
            ResultUI.Instance.Fail();
            EnemyDestroy();
        }
    }
    
    public void MakeDamage(int damage)
    {
        // Destroy only takes effect at frame end, so later hits in the same frame return here and
        // the live count is not decremented twice.
        if(hp<=0)
        {
            return;
        }

        hp -= damage;
        if (!damageEffect.GetComponent<ParticleSystem>().isPlaying)
        {
            damageEffect.GetComponent<ParticleSystem>().Play();
        }
        
        // The float cast avoids integer division; with totalHP 20 and hp 10 the slider shows 0.5.
        hpslider.value = (float)hp/ totalHP;

        if (hp <= 0)
        {
            EnemyDestroy();
        }
    }

    private void EnemyDestroy()
    {
        EnemyManager.enemyCount--;
        Destroy(Instantiate(explodeEffect, transform.position, Quaternion.identity), 1.2f);
        Destroy(gameObject);
    }
}
