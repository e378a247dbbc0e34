// Stand-in for the Unity engine's navigation agent (UnityEngine.AI): paths are straight lines, no navmesh.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120, stoppingDistance;
        public bool autoBraking = true, isStopped;
        public Vector3 velocity;
        Vector3 target;
        bool hasTarget;

        public Vector3 destination { get { return target; } set { SetDestination(value); } }
        public bool pathPending => false;
        public float remainingDistance => hasTarget ? Vector3.Distance(transform.position, target) : 0;

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasTarget = true;
            return true;
        }

        // Straight toward the destination, stopping at stoppingDistance, turning to face the way it moves.
        void Update()
        {
            velocity = Vector3.zero;
            float dt = Time.deltaTime;
            if (!hasTarget || isStopped || dt <= 0)
                return;
            Vector3 to = target - transform.position;
            float left = to.magnitude;
            // Without braking the agent keeps its speed until inside the stopping distance, so it ends a little within it.
            float step = autoBraking ? Math.Min(speed * dt, left - stoppingDistance) : left <= stoppingDistance ? 0 : Math.Min(speed * dt, left);
            if (step <= 0)
                return;
            Vector3 dir = to / left;
            transform.position += dir * step;
            velocity = dir * (step / dt);
            Vector3 flat = new Vector3(dir.x, 0, dir.z);
            if (flat.sqrMagnitude > 1e-8f)
            {
                Quaternion from = transform.rotation, look = Quaternion.LookRotation(flat);
                float angle = Quaternion.Angle(from, look);
                if (angle > 0)
                    transform.rotation = Quaternion.Slerp(from, look, angularSpeed * dt / angle);
            }
        }
    }
}
