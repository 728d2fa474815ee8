/*
 * Spins a wheel's rigidbody with the arrow keys and passes its spin speed to a motion shader
 * property each frame.
 */
using UnityEngine;

// Just add this script to your wheel.
public class ExampleWheelController : MonoBehaviour
{
	public float acceleration;
	public Renderer motionVectorRenderer;

	Rigidbody m_Rigidbody;

	static class Uniforms
	{
		internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
	}

	void Start()
	{
		m_Rigidbody = GetComponent<Rigidbody>();
		// Raises the angular speed cap, so the wheel can spin up to 9999 rad/s.
		m_Rigidbody.maxAngularVelocity = 9999;
	}

	void Update()
	{
		if (Input.GetKey(KeyCode.UpArrow))
			m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0, 0), ForceMode.Acceleration);
		else if (Input.GetKey(KeyCode.DownArrow))
			m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0, 0), ForceMode.Acceleration);

		// Pass the angular velocity to a material
		float motion = -m_Rigidbody.angularVelocity.x / 9999f;

		// Motion is -ω.x / 9999, clamped to ±0.25: ω.x = -5000 gives 0.5, which is clamped to
		// 0.25.
		if (motionVectorRenderer)
			motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motion, -0.25f, 0.25f));
	}
}
