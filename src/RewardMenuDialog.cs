/*
 * Builds a reward popup from a prefab and fills it with one resource container per reward before
 * showing it. CreateInstance loads and instantiates the prefab. SetRewardList, or the Add methods
 * that return the dialog so they can be chained, each create a ResourceContainer, put it under
 * rewardObjNode and pass it the reward data. Show then plays a sound and opens the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardMenuDialog : MenuDialog
{
        public GameObject rewardObjNode;

        public static RewardMenuDialog CreateInstance()
        {
                GameObject prefabObj = Resources.Load("Prefab/ui/RewardMenuDialog") as GameObject;
                GameObject instantiatedObj = Instantiate(prefabObj);

                return instantiatedObj.GetComponent<RewardMenuDialog>();
        }

        /// <summary>
        /// Each entry appends a container and nothing already under rewardObjNode is removed, so an
        /// empty list adds nothing and a second call adds more items.
        /// </summary>
        public void SetRewardList(List<ResourceTableMaster> resourceTableMasterList)
        {
                foreach(ResourceTableMaster master in resourceTableMasterList)
                {
                        ResourceContainer container = ResourceContainer.CreateInstance();
                        // Passing false keeps the container's local layout values relative to
                        // rewardObjNode instead of preserving its world position.
                        container.gameObject.transform.SetParent(rewardObjNode.transform, false);
                        container.SetResourceTableData(master);
                }
        }

        public RewardMenuDialog AddRewardServant(ServantMaster master)
        {
                ResourceContainer container = ResourceContainer.CreateInstance();
                container.gameObject.transform.SetParent(rewardObjNode.transform, false);
                container.SetServantGetData(master);
                return this;
        }

        public RewardMenuDialog AddRewardArtifact(ArtifactMaster master)
        {
                ResourceContainer container = ResourceContainer.CreateInstance();
                container.gameObject.transform.SetParent(rewardObjNode.transform, false);
                container.SetArtifactGetData(master);
                return this;
        }

        public RewardMenuDialog AddRewardMaterial(MaterialMaster master, int count)
        {
                ResourceContainer container = ResourceContainer.CreateInstance();
                container.gameObject.transform.SetParent(rewardObjNode.transform, false);
                container.SetMaterialGetData(master, count);
                return this;
        }

        public void Show(System.Action callback = null)
        {
                AudioManager.Instance.PlaySe("se_good", 1f);

                // The pressed button's index is dropped, so the optional callback runs with no
                // argument whichever button closes the dialog.
                base.Show(delegate (int buttonIndex) {
                        if(callback != null) callback();
                });
        }
}
