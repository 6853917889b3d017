// Stand-in for the beam turret of the weapons asset (WSP_HRezBeamTurret): its LaserWeapon
// switches its beam on or off and remembers it; destroyAll switches it off and removes the beam.
using UnityEngine;

public class WSP_HRezBeamTurret : MonoBehaviour
{
    public WSP_LaserBeam LaserWeapon;

    public void destroyAll()
    {
        if (!LaserWeapon) return;
        LaserWeapon.SetOnOff(false);
        Destroy(LaserWeapon.gameObject);
    }
}

public class WSP_LaserBeam : MonoBehaviour
{
    public bool isOn;

    public void SetOnOff(bool on)
    {
        isOn = on;
        if (renderer) renderer.enabled = on;
    }
}
