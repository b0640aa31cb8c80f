// Stand-in for UnityEngine: Rigidbody (moved by its velocity each physics step)
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		bool mSleeping;

		public Vector3 velocity { get; set; } = Vector3.zero;

		public Vector3 angularVelocity { get; set; } = Vector3.zero;

		public bool useGravity { get; set; } = true;

		public bool isKinematic { get; set; }

		public float mass { get; set; } = 1f;

		public float drag { get; set; }

		public float angularDrag { get; set; } = 0.05f;

		public bool freezeRotation { get; set; }

		public bool detectCollisions { get; set; } = true;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 force)
		{
			mSleeping = false;
			velocity = velocity + force * (Time.fixedDeltaTime / (mass > 0f ? mass : 1f));
		}

		public void AddForce(float x, float y, float z)
		{
			AddForce(new Vector3(x, y, z));
		}

		public void MovePosition(Vector3 position)
		{
			// Moves at once; Unity applies MovePosition during the next physics step.
			transform.position = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}

		public void Sleep()
		{
			mSleeping = true;
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		public void WakeUp()
		{
			mSleeping = false;
		}

		public bool IsSleeping()
		{
			return mSleeping;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic || mSleeping)
			{
				return;
			}
			if (useGravity)
			{
				velocity = velocity + Physics.gravity * dt;
			}
			if (drag > 0f)
			{
				velocity = velocity * System.Math.Max(0f, 1f - drag * dt);
			}
			// Only position moves; angularVelocity turns nothing and no collisions are tested,
			// unlike Unity's physics.
			transform.position = transform.position + velocity * dt;
		}
	}
}
