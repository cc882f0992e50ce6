/*
 * Spawns prop prefabs on the fox's skeleton and shows or hides them by id. Start instantiates each
 * AttachableItems entry under its bone, optionally zeroes its local transform, sets its start
 * visibility and records it by Id. EnableItem, DisableItem and Reset act only on items recorded
 * this way, so they do nothing before Start.
 */
using Frantics.Avatars;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.TheFox
{
    public class FoxItemsAttacher : GalvoNor.BaseGameObject
    {
        [Serializable]
        public struct AttachItem
        {
            public string Id;
            public GameObject ObjectPrefab;
            public AvatarSkeletonInfo.SkeletonBones Bone;
            public bool DisableOnStart;
            /// <summary>
            /// When true, the copy keeps the prefab's own local position, rotation and scale
            /// relative to the bone.
            /// </summary>
            public bool KeepTransform;
        }

        [SerializeField]
        private List<AttachItem> m_AttachableItems = new List<AttachItem>();
        public List<AttachItem> AttachableItems
        {
            get { return this.m_AttachableItems; }
        }

        Dictionary<string, GameObject> m_AttachedItemsDictionary = new Dictionary<string, GameObject>();

        protected override void Start()
        {
            base.Start();

            for (int i = 0; i < this.m_AttachableItems.Count; i++)
            {
                GameObject item = GameObject.Instantiate(this.m_AttachableItems[i].ObjectPrefab, AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, this.m_AttachableItems[i].Bone));

                if (!this.m_AttachableItems[i].KeepTransform)
                {
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localRotation = Quaternion.identity;
                    item.transform.localScale = Vector3.one;
                }

                item.SetActive(!this.m_AttachableItems[i].DisableOnStart);

                // Dictionary.Add throws on a repeated Id, which ends Start before the remaining
                // entries are spawned.
                this.m_AttachedItemsDictionary.Add(this.m_AttachableItems[i].Id, item);
            }
        }

        /// <summary>
        /// Puts each spawned item back to the visibility set by its DisableOnStart.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < this.m_AttachableItems.Count; i++)
            {
                if (this.m_AttachedItemsDictionary.ContainsKey(this.m_AttachableItems[i].Id))
                {
                    this.m_AttachedItemsDictionary[this.m_AttachableItems[i].Id].SetActive(!this.m_AttachableItems[i].DisableOnStart);
                }
            }
        }

        public void EnableItem(string itemId)
        {
            // Unknown ids and items whose object has been destroyed are ignored.
            if (this.m_AttachedItemsDictionary.ContainsKey(itemId) && this.m_AttachedItemsDictionary[itemId] != null)
            {
                this.m_AttachedItemsDictionary[itemId].SetActive(true);
            }
        }

        public void DisableItem(string itemId)
        {
            if (this.m_AttachedItemsDictionary.ContainsKey(itemId) && this.m_AttachedItemsDictionary[itemId] != null)
            {
                this.m_AttachedItemsDictionary[itemId].SetActive(false);
            }
        }
    }
}
