// Stand-in for EVP's VehicleDamage (vehicle physics): no damage is modelled, so there is
// nothing for Repair to mend.
using UnityEngine;

namespace EVP
{
    public class VehicleDamage : MonoBehaviour
    {
        public void Repair()
        {
        }
    }
}
