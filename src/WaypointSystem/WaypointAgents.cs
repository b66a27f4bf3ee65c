/*
 * Moves agents along a graph of waypoints. Each Waypoint registers itself on Awake in a list held
 * by a lazily created WaypointController. An agent snaps to the nearest registered node in Start.
 * SetPath then searches the neighbor links from that node and stores the route, and Update walks
 * the route and finally turns to the destination's rotation. The search keeps its scratch data in
 * the distance and cameFrom fields of the Waypoint objects, so every agent shares these fields and
 * each search overwrites them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace WaypointSystem
{
    /// <summary>
    /// Attach this to waypoints to connect them to the network.
    /// </summary>
    public class Waypoint : MBehaviour
    {
        [NonSerialized]
        public float distance; //for calculation, distance from start
        [NonSerialized]
        public Waypoint cameFrom; //For calculation, from where I came to reach this node

        /// <summary>
        /// These are outgoing links only. The search follows a node's own list, so a link listed on
        /// one side is one-way, and null entries are skipped.
        /// </summary>
        public List<Waypoint> neighbor = new List<Waypoint>();

        void Awake()
        {
            WaypointController.Nodes.Add(this);
        }
    }
	
    public class WaypointController
    {
        static bool init = false;
        
        private static WaypointController _instance = null;
        public static WaypointController instance
        {
            get
            {
                // The init flag, not a null check, decides creation, so after Release the next
                // access builds a new controller with an empty node list.
                if (!init)
                {
                    init = true;
                    _instance = new WaypointController();
                }

                return _instance;
            }
        }
        static public void Release()
        {
            init = false;
            _instance = null;
        }
        
        List<Waypoint> nodes = new List<Waypoint>();
        static public List<Waypoint> Nodes
        {
            get { return instance.nodes; }
            set { instance.nodes = value; }
        }

        static public void ResetAllNodes()
        {
            // Only cameFrom is cleared, because the search treats a null cameFrom as unvisited and
            // overwrites distance on the first visit.
            for (int i = 0; i < WaypointController.Nodes.Count; i++)
            {
                WaypointController.Nodes[i].cameFrom = null;
            }
        }

        /// <summary>
        /// Linear search by GameObject name. The first match wins, and null means no match.
        /// </summary>
        public static Waypoint getWaypointByName (string str){
            for(int i = 0; i < Nodes.Count; i++){
                if(str == Nodes[i].name)
                    return Nodes[i];
            }
            return null;
        }
    }
    

    /// <summary>
    /// Attach this script to a unit to enable movement controlled via waypoints. 
    /// </summary>
    public class WaypointAgent : MBehaviour
    {
		public float speed = 2;
		public float rotationSpeed = 3.8f;
		public float stoppingDistance = 0.2f;
		
        /// <summary>
        /// Current Waypoint the unit is on
        /// </summary>
        public Waypoint currentWaypoint;
		private Waypoint nextWaypoint;
		
        /// <summary>
        /// Destination Waypoint, if not reachable, null is set to this.
        /// </summary>
        public Waypoint destinationWaypoint;
		
        Waypoint[] path;
        /// <summary>
        /// Index of the path entry loaded the next time nextWaypoint is reached. Once it reaches
        /// path.Length, the agent only turns to face the destination.
        /// </summary>
        int pathIdx;


		public bool IsMoving {
			get { return !arrived; }
	}

        bool arrived;

        void Start()
        {
            if (currentWaypoint == null)
            {
                float closestDistance = 0;
                float distance = 0;
                for (int i = 0; i < WaypointController.Nodes.Count; i++)
                {
                    distance = (transform.position - WaypointController.Nodes[i].transform.position).sqrMagnitude;
                    // Squared distances order the same way as distances, without the square root.
                    // The null check seeds the first node, and with no registered nodes
                    // currentWaypoint stays null.
                    if (distance < closestDistance || currentWaypoint == null)
                    {
                        currentWaypoint = WaypointController.Nodes[i];
                        closestDistance = distance;
                    }
                }
            }

            arrived = true;
        }

        void Update()
        {
            if (arrived || speed <= 0)
                return;

            Vector3 dir = (nextWaypoint.transform.position - transform.position);
            float distance = dir.magnitude;
            if (distance <= stoppingDistance)//Arrived at a next waypoint
            { 
                currentWaypoint = nextWaypoint;

                if (pathIdx >= path.Length) //Arrived at Destination!
                {
                    // At the end of the route the agent stops moving and blends toward the
                    // destination's rotation, finishing only once it is within 1 degree.
                    if (Quaternion.Angle(this.transform.rotation, destinationWaypoint.transform.rotation) > 1)
                    {
						this.transform.rotation = Quaternion.Lerp(this.transform.rotation, destinationWaypoint.transform.rotation, Time.deltaTime * rotationSpeed);
                    }
                    else
                    {
                        arrived = true;
                    }
                    return;
                }

                // SetPath loads the entry at pathIdx without advancing it, so the first arrival
                // reloads that same entry and the next arrival moves on.
                nextWaypoint = path[pathIdx];
                pathIdx++;
                dir = (nextWaypoint.transform.position - transform.position);
                distance = dir.magnitude;
            }
            // The step is capped at the remaining distance. For example, speed 2 over 0.02 s gives
            // 0.04, but only 0.03 is moved when 0.03 remains.
            this.transform.position += dir.normalized * Mathf.Min(speed * Time.deltaTime, distance);
            if (distance > 0)
            {
                this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * rotationSpeed);
            }
        }

        public void SetPath(string target)
        {
            SetPath(WaypointController.getWaypointByName(target));
        }

        public void SetPath(Waypoint target)
        {
            Waypoint[] newPath = GetPath(target);
            // An unreachable target keeps the old route and its path array.
            if (newPath == null)
                return;
            path = newPath;

            pathIdx = 0;
            // If the agent is already moving toward path[1], it keeps that target instead of first
            // going back to path[0], the node it last reached.
            if (!arrived && path.Length > 1 && path[1] == nextWaypoint)
            {
                pathIdx = 1;
            }

            arrived = false;
            destinationWaypoint = target;
            nextWaypoint = path[pathIdx];
        }

        Waypoint[] GetPath(Waypoint target)
        {
            if (target == currentWaypoint)
            {
                return new Waypoint[] { target };
            }

            float distancecandidate = 0;
            Waypoint candidate = currentWaypoint;
            
            WaypointController.ResetAllNodes();
            currentWaypoint.distance = 0;
            currentWaypoint.cameFrom = null;

            List<Waypoint> activeNodes = new List<Waypoint>();
            List<Waypoint> closeNodes = new List<Waypoint>();

            // Expands nodes in the order they were discovered, not by smallest distance. It
            // updates a neighbor's cameFrom when a shorter distance through the candidate is
            // found, and stops as soon as the target has a cameFrom, so the route is the best one
            // known at that moment.
            while (true)
            {
                for (int i = 0; i < candidate.neighbor.Count; i++)
                {
                    if (candidate.neighbor[i] != null)
                    {
                        if (candidate.neighbor[i].cameFrom == null)
                        {
                            candidate.neighbor[i].cameFrom = candidate;
                            candidate.neighbor[i].distance = candidate.distance + (candidate.neighbor[i].transform.position - candidate.transform.position).magnitude;
                        }
                        else
                        {
                            distancecandidate = candidate.distance + (candidate.neighbor[i].transform.position - candidate.transform.position).magnitude;
                            if (distancecandidate < candidate.neighbor[i].distance)
                            {
                                candidate.neighbor[i].cameFrom = candidate;
                                candidate.neighbor[i].distance = distancecandidate;
                            }
                        }

                        // Each node is queued at most once and never after it has been expanded.
                        if (!activeNodes.Contains(candidate.neighbor[i]) && !closeNodes.Contains(candidate.neighbor[i]))
                            activeNodes.Add(candidate.neighbor[i]);
                    }
                }

                //Reached?
                if (target.cameFrom != null)
                    break;
                
                closeNodes.Add(candidate);
                activeNodes.Remove(candidate);

                candidate = null;
                if (activeNodes.Count > 0)
                {
                    candidate = activeNodes[0];
                }
                else if (target.cameFrom == null) //Get me OUT OF HERE! NO WAY OUT!
                {
                    return null;
                }
            };


            List<Waypoint> newPath = new List<Waypoint>();
            newPath.Add(target);
            // The start node may have gained a cameFrom as another node's neighbor, and clearing
            // it makes the walk back end at the start.
            currentWaypoint.cameFrom = null;
            for (Waypoint prev = target; prev.cameFrom != null; prev = prev.cameFrom)
            {
                newPath.Add(prev.cameFrom);
            }
            // The route is built from target back to start and then reversed. For example, A to B
            // to C searched from A yields [C, B, A] and returns [A, B, C].
            newPath.Reverse();
            return newPath.ToArray();
        }
    }
}
