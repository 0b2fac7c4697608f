/*
 * Holds the drop points and grounded pets of a drop area, handing out drop points at random
 * without repeats and destroying everything when the area is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuameVio.Emoji
{
    public class PacPetsDropZone : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> m_dropLocations;

        //PacPet on the ground
        //Place the ghost ones manually
        public List<GameObject> m_petsOnGround = new List<GameObject>();

        public List<Transform> DropLocations
        {
            get
            {
                return m_dropLocations;
            }

            set
            {
                m_dropLocations = value;
            }
        }

        /// <summary>
        /// Destroys the GameObjects of every drop point and every listed pet, skipping entries
        /// already destroyed, then empties both lists, so GetRandomDropLocation returns null
        /// afterwards until new locations are assigned.
        /// </summary>
        public void ClearAllPets()
        {
            //clear drop location
            if (DropLocations.Count > 0)
            {
                foreach (var dropLocation in DropLocations)
                {
                    if (dropLocation != null)
                    {
                        Destroy(dropLocation.gameObject);
                    }
                }

                DropLocations.Clear();
            }

            //clear pets on the ground
            if (m_petsOnGround.Count > 0)
            {
                foreach (var pet in m_petsOnGround)
                {
                    if (pet != null)
                    {
                        Destroy(pet);
                    }
                }

                m_petsOnGround.Clear();
            }

        }

        public Transform GetRandomDropLocation()
        {
            if (DropLocations.Count > 0)
            {
                // Range's upper bound is exclusive for integers, so with three locations the index
                // is 0, 1 or 2; the chosen one is removed so it is never handed out twice.
                int randomIndex = Random.Range(0, DropLocations.Count);
                Transform desiredLocation = DropLocations[randomIndex];
                DropLocations.RemoveAt(randomIndex);
                return desiredLocation;
            }
            else
            {
                return null;
            }
        }
    }
}
