/*
 * Handles turret placement and the per-turret menu. A left click not over UI raycasts against the
 * MapCube layer. On an empty cube it builds the selected turret type if money allows. On an
 * occupied cube it toggles the upgrade and destroy panel. Panel buttons act on the last clicked
 * cube, and toggle handlers choose which TurretAttr is built next. Money starts at 1000 and each
 * spend goes through ChangeMoney, which refreshes the label; a shortfall triggers a flash
 * animation instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public enum TurretType
{
    LaserBeamer=0,
    MissleLauncher=1,
    StandardTurret=2
}

[System.Serializable]
public class TurretAttr
{
    public GameObject turretPrefab;
    public int cost;
    public GameObject turretUpPrefab;
    public int upgradeCost;
    public TurretType turrettype;
}

public class TurretBuild : MonoBehaviour
{
    public TurretAttr laserBeamer;
    public TurretAttr missleLauncher;
    public TurretAttr standardTurret;
    private int allMoney = 1000;

    public TurretAttr currentTurret;
    public MapCube currentCube;
    public GameObject UIinterface;
    public Button updateButton;
    public Animator UIAni;
    public Animator money_flash;
    public Text money_text;

    private void Awake()
    {
        money_text.text = "￥" + allMoney.ToString();
        // IsHide true keeps the turret panel hidden at start.
        UIAni.SetBool("IsHide", true);
    }

    private void ChangeMoney(int change)
    {
        allMoney += change;
        money_text.text = "￥" + allMoney.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonDown(0)&&!EventSystem.current.IsPointerOverGameObject())
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            // Only colliders on the MapCube layer within 1000 units count, so clicks elsewhere are
            // ignored.
            if(Physics.Raycast(ray,out hitInfo,1000f,LayerMask.GetMask("MapCube")))
            {
                MapCube mapCube = hitInfo.collider.gameObject.GetComponent<MapCube>();

                // Building needs both an empty cube and a selected type that has a prefab.
                if (mapCube.turret==null&&currentTurret.turretPrefab!=null)
                {
                    // With 1000 and a cost of 400 the build goes ahead, leaving 600; a cost of
                    // 1200 would flash the money label instead.
                    if (allMoney - currentTurret.cost >= 0)
                    {
                        ChangeMoney(-currentTurret.cost);
                        mapCube.BuildTurret(currentTurret);
                    }
                    else
                    {
                        money_flash.SetTrigger("Flash");
                    }
                }
                else if(mapCube.turret!=null)
                {
                    // Remembered so upgrade and destroy buttons act on the turret shown.
                    currentCube = mapCube;
                    ShowTurretUI(mapCube.turret.transform.position + new Vector3(0, 5, 0), mapCube.isUpdate);
                }
            }
        }
    }


    private void ShowTurretUI(Vector3 pos, bool isDisabled=false)
    {
        // Each click on an occupied cube flips visibility, so clicking twice closes the panel;
        // position and button state change only when it opens.
        UIAni.SetBool("IsHide", !UIAni.GetBool("IsHide"));
        if(!UIAni.GetBool("IsHide"))
        {
            UIinterface.transform.position = pos;
            // Already upgraded turrets get a disabled upgrade button.
            updateButton.interactable = !isDisabled;
        }
    }
    private void HideTurretUI()
    {

    }

    public void OnClickUpdate()
    {
        if (allMoney - currentCube.TurretAttr.upgradeCost >= 0)
        {
            // Money is charged only if this cube has not been upgraded yet, and the panel then
            // closes.
            if (currentCube.isUpdate == false)
            {
                ChangeMoney(-currentCube.TurretAttr.upgradeCost);
                currentCube.UpdateTurret();
                UIAni.SetBool("IsHide", true);
            }
        }
        else
        {
            money_flash.SetTrigger("Flash");
        }
    }

    public void OnClickDestroy()
    {
        currentCube.DestroyTurret();
        UIAni.SetBool("IsHide", true);
    }

    public void OnClickCancel()
    {
        UIAni.SetBool("IsHide", true);
    }

    /// <summary>
    /// Toggles also call back with false for the one being switched off; that call is ignored so
    /// only the newly chosen type is kept.
    /// </summary>
    public void OnSelectLaser(bool isSelected)
    {
        if(isSelected)
        {
            currentTurret = laserBeamer;
        }
    }

    public void OnSelectMissle(bool isSelected)
    {
        if (isSelected)
        {
            currentTurret = missleLauncher;
        }
    }

    public void OnSelectStandard(bool isSelected)
    {
        if (isSelected)
        {
            currentTurret = standardTurret;
        }
    }
}
