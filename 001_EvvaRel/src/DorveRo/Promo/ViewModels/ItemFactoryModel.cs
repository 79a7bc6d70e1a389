/*
 * Groups the four GameObject prefabs used for a store item and for its basic, best value and most
 * popular containers. The parameterless constructor leaves all four null until the properties are
 * set.
 */
using UnityEngine;


namespace DorveRo.Promo.ViewModels
{
    public class ItemFactoryModel
    {
        public ItemFactoryModel()
        {

        }

        public ItemFactoryModel(GameObject item, GameObject basic, GameObject bestValue, GameObject mostPopular)
        {
            this.StoreItemPrefab = item;
            this.BasicContainerPrefab = basic;
            this.BestValueContainerPrefab = bestValue;
            this.MostPopularContainerPrefab = mostPopular;
        }

        public GameObject StoreItemPrefab { get; set; }
        public GameObject BasicContainerPrefab { get; set; }
        public GameObject BestValueContainerPrefab { get; set; }
        public GameObject MostPopularContainerPrefab { get; set; }
    }
}
