/*
 * Collects Enemy-tagged objects entering its trigger and, on a timer, aims its head at the
 * earliest one still listed. It then either fires a homing Bullet or, for a laser turret, deals
 * damage directly while drawing a line to the target. The list keeps entry order, so index 0 is
 * always the target, and destroyed entries are pruned only when an attack is due.
 */
using System.Collections.Generic;
using UnityEngine;

public class Turret : MonoBehaviour
{
    public List<GameObject> enemyList;

    private float attackTimer;
    public float attackTime = 3f;
    public int laserdamage = 10;
    public bool isLaserTurret;
    private Transform firePos;
    private Transform head;
    public GameObject bulletPrefab;
    public LineRenderer laserPrefab;
    private LineRenderer laser;

    // Start is called before the first frame update
    void Start()
    {
        // Starting at zero lets the first attack fire as soon as an enemy is in range.
        attackTimer = 0f;
        firePos = transform.Find("Head/BulletPos");
        head = transform.Find("Head");
        if (isLaserTurret)
        {
            laser=Instantiate(laserPrefab, transform);
            laser.SetPositions(new Vector3[] {transform.position,transform.position });
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With attackTime 3, attacks happen at most once every 3 seconds.
        attackTimer -= Time.deltaTime;
        if(isLaserTurret&&enemyList.Count<=0)
        {
            // Hides the beam once nothing is in range, since it is otherwise only updated when an
            // attack fires.
            laser.enabled = false;
        }
        if (enemyList.Count > 0 && attackTimer <= 0)
        {
            attackTimer = attackTime;
            Attack();
        }
    }

    private void Attack()
    {
        // Destroyed enemies compare equal to null and are dropped from the front until a live
        // target is found.
        while(enemyList.Count>0&&enemyList[0]==null)
        {
            enemyList.RemoveAt(0);
        }
        if (enemyList.Count==0)
        {
            // Zero lets the next enemy entering range be attacked without waiting a full
            // attackTime.
            attackTimer = 0;
            if (isLaserTurret)
            {
                laser.enabled = false;
            }
            return;
        }
        Vector3 pos = enemyList[0].transform.position;
        // Using the head's own height keeps the rotation level.
        pos.y = head.position.y;
        head.LookAt(pos);
        if (isLaserTurret)
        {
            laser.enabled = true;
            laser.SetPositions(new Vector3[] { firePos.position, enemyList[0].transform.position });
            enemyList[0].GetComponent<EnemyController>().MakeDamage(laserdamage);
        }
        else
        {
            Instantiate(bulletPrefab, firePos.position, Quaternion.identity).GetComponent<Bullet>().SetTarget(enemyList[0]);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag=="Enemy")
        {
            enemyList.Add(other.gameObject);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if(other.tag=="Enemy")
        {
            enemyList.Remove(other.gameObject);
        }
    }
}
