// Stand-in for EVP's VehicleAudio (vehicle physics): the vehicle's siren sound sources.
using UnityEngine;

namespace EVP
{
    public class VehicleAudio : MonoBehaviour
    {
        public AudioSource StingerSiren;
        public AudioSource WailSiren;
        public AudioSource YelpSiren;
    }
}
