// Stand-in for EVP's VehicleDamage (vehicle physics): no damage is modelled, so Repair only reports it.
using System;
using UnityEngine;

namespace EVP
{
    public class VehicleDamage : MonoBehaviour
    {
        public void Repair()
        {
            Console.WriteLine("Vehicle repaired: " + name);
        }
    }
}
