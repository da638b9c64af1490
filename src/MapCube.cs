/*
 * A buildable map tile holding at most one turret and its attributes. It can swap that turret for
 * the upgraded prefab once and can clear it. It tints red under the cursor when empty and no UI
 * element is under the pointer.
 */
using UnityEngine;

public class MapCube : MonoBehaviour
{
    public TurretAttr TurretAttr;
    public GameObject turret;
    public GameObject buildEffect;
    private Material mainMaterial;
    public bool isUpdate;

    private void Start()
    {
        // Reading .material gives this renderer its own material instance, so tinting changes only
        // this cube.
        mainMaterial = GetComponent<MeshRenderer>().material;
        isUpdate = false;
    }

    public void BuildTurret(TurretAttr _turretAttr)
    {
        isUpdate = false;
        TurretAttr = _turretAttr;
        turret=Instantiate(_turretAttr.turretPrefab, transform.position, Quaternion.identity);
        Destroy(Instantiate(buildEffect, transform.position,Quaternion.identity),1f);
    }

    public void UpdateTurret()
    {
        // One upgrade is allowed per built turret; BuildTurret and DestroyTurret reset the flag.
        if (isUpdate)
        {
            return;
        }
        isUpdate = true;
        Destroy(turret);
        turret=Instantiate(TurretAttr.turretUpPrefab, transform.position, Quaternion.identity);
        Destroy(Instantiate(buildEffect, transform.position, Quaternion.identity), 1f);
    }

    public void DestroyTurret()
    {
        TurretAttr = null;
        Destroy(turret);
        isUpdate = false;
    }

    private void OnMouseEnter()
    {
        if(turret==null&&!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            mainMaterial.color = Color.red;
        }
    }

    private void OnMouseExit()
    {
        mainMaterial.color = Color.white;
    }
}
