/*
 * Rotates its transform about the given axis by speed degrees per second, independent of frame
 * rate.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
    [SerializeField]
    private float speed = 3f;

    [SerializeField]
    private Vector3 axis = Vector3.up;

	private void Update () {
        transform.Rotate(axis, speed * Time.deltaTime);
	}
}
