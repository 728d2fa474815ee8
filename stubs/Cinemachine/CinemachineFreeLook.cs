// Stand-in for Cinemachine: the free-look rig only keeps its targets.
using UnityEngine;

namespace Cinemachine;

public class CinemachineFreeLook : MonoBehaviour
{
    public Transform Follow { get; set; }
    public Transform LookAt { get; set; }
}
