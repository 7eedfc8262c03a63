/*
 * Rotates this object around TargetPos about the world vertical axis, Speed degrees per second.
 */
using UnityEngine;

public class CamRotat : MonoBehaviour
{
    public Transform TargetPos;
    public float Speed = 7.5f;

    void Start()
    {
        
    }

    
    void Update()
    {
        transform.RotateAround(TargetPos.position, Vector3.up, Speed * Time.deltaTime);
    }
}
