// Stand-in for the vehicle package's camera script (VehicleCamera), which GamePlay looks up. It
// draws nothing.
using UnityEngine;

public class VehicleCamera : MonoBehaviour { }
