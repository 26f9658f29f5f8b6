using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Skin.Spine
{
    /// <summary>
    /// Сгенерированный контейнер для всех возможных скинов, с их спайн-ассетами и атачмент-названиями для сшивания
    /// </summary>
    [CreateAssetMenu(fileName = "SpineSkinConfig", menuName="System/SpineSkinConfig", order = 1)]
    public class SpineSkinConfig : ScriptableObject {

        /// <summary>
        /// Indexed by skin id, so SpineSkinController expects a skin's id to match its position in
        /// this list.
        /// </summary>
        public List<Skin> Skins;

    }

    [System.Serializable]
    public class Skin
    {
        public string name;
        public SpineBody Body;
        public Eyes Eye;
    }

    //Для глаз скина спайн ассет и название спайн-скина
    [System.Serializable]
    public class Eyes
    {
        public SkeletonDataAsset AssetData;
        public string SpineNameID;
    }

    //Для тела спайн ассет и атачмент-названия слотов, в которых хранятся координаты вырезов под глаза, горизонталей и вертикалей клеток
    [System.Serializable]
    public class SpineBody
    {
        public SkeletonDataAsset AssetData;

        public CellName OneCell;
        public OrientationNames Horizontal;
        public OrientationNames Verticale;
    }

    //Названия для разных ссекций
    [System.Serializable]
    public  class OrientationNames
    {
        public CellName TwoCells;
        public CellName ThreeCells;
        public CellName FourCells;
    }

    //Собственно названия аттачментов и слота
    [System.Serializable]
    public  class CellName
    {
        public string AttachementName;
        public string SlotName;
        //servelete
        public List<GameObject> Serveletes;

        /// <summary>
        /// Returns random prefab with servelete
        /// </summary>
        public GameObject GetRandomServelet()
        {
            // This fails early with a clear message instead of Random.RandomRange giving 0 on an
            // empty list and the index then throwing.
            if (Serveletes.Count == 0)
            {
                throw new System.Exception("Assign at least one servelet");
            }

            // The int overload excludes the upper bound, so the index always stays in range.
            int rnd = Random.RandomRange(0, Serveletes.Count);

            return Serveletes[rnd];
        }
    }
}
