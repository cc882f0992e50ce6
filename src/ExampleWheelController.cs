/*
 * Spins a Rigidbody wheel about its local x axis with the arrow keys and feeds its spin rate into
 * a renderer's material as a clamped motion amount.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Rigidbody))]
public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;

    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Lifted well above Unity's default angular speed cap so sustained torque keeps spinning
        // the wheel faster.
        m_Rigidbody.maxAngularVelocity = 100.0f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1.0f * acceleration, 0.0f, 0.0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1.0f * acceleration, 0.0f, 0.0f), ForceMode.Acceleration);
        }

        // Dividing by 100 maps spin to the shader range; for example an x angular velocity of -20
        // gives 0.2, and anything past 25 saturates at the 0.25 clamp.
        float amount = -m_Rigidbody.angularVelocity.x / 100.0f;
        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(amount, -0.25f, 0.25f));

        }
    }

    /// <summary>
    /// Caches the shader property id once, so each frame avoids a string lookup.
    /// </summary>
    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
