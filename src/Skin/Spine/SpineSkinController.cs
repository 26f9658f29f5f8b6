/*
 * Assembles a ship body for a cell count and orientation. The container's IdSkin selects a skin in
 * its SpineSkinConfig, which yields the slot and attachment names and a random servelete prefab;
 * the prefab is spawned as a sibling and the attachment is set on the body skeleton. Counts
 * outside 1–4 throw, as does a CellName with no serveletes. Building is meant to happen once per
 * object, guarded by _isBuild.
 */
using System;
using com.Common;
using Spine.Unity;
using UnityEngine;
using Spine;

namespace Skin.Spine
{
    /// <summary>
    /// Контроллер для смены скинов спайн-ассета
    /// </summary>
    [RequireComponent(typeof(ShipGraphicsContainter))]
    public class SpineSkinController : MonoBehaviour
    {
        private ShipGraphicsContainter _containter;
        private bool _isBuild = false;
        private GameObject _servelete;

        private void Awake()
        {
            _containter = GetComponent<ShipGraphicsContainter>();
        }

        /// <summary>
        /// Имя скина
        /// </summary>
        public string GetSkinName()
        {
            // The name comes from the eyes skeleton, not the body.
            return _containter.SkeletonAnimationEyes.Skeleton.Skin.Name;
        }

        /// <summary>
        /// Сшивает атачмент
        /// </summary>
        public void BuildCells(int amount, bool isHorizontal)
        {
            // _isBuild is set only when the body skeleton exists, so a call made before that
            // spawns a servelete but leaves the slot untouched, and a later call rebuilds,
            // replacing the earlier servelete.
            if (!_isBuild)
            {
                if (_containter == null)
                {
                    _containter = GetComponent<ShipGraphicsContainter>();
                }

                CellName cellName = GetRelevantCell(_containter.IdSkin, amount, isHorizontal);

                CreateServelet(_containter.IdSkin, amount, isHorizontal);

                if (_containter.SkeletonAnimationBody.skeleton != null)
                {
                    _isBuild = true;

                    //Sew cell attachment to slot
                    _containter.SkeletonAnimationBody.skeleton.SetAttachment(cellName.SlotName, cellName.AttachementName);
                }
            }
        }

        /// <summary>
        /// A single cell ignores orientation; two to four cells pick the Horizontal or Verticale
        /// names for that count.
        /// </summary>
        private CellName GetRelevantCell(int ID, int amount, bool isHorizontal)
        {
            Skin skinToBuild = _containter.SkinConfig.Skins[ID];

            switch (amount)
            {
                case 1:
                    return skinToBuild.Body.OneCell;
                case 2:
                    return isHorizontal ? skinToBuild.Body.Horizontal.TwoCells : skinToBuild.Body.Verticale.TwoCells;
                case 3:
                    return isHorizontal ? skinToBuild.Body.Horizontal.ThreeCells : skinToBuild.Body.Verticale.ThreeCells;
                case 4:
                    return isHorizontal ? skinToBuild.Body.Horizontal.FourCells : skinToBuild.Body.Verticale.FourCells;
                default:
                    throw new Exception("Unsupported amount of cells");
            }
        }

        /// <summary>
        /// Same mapping as GetRelevantCell, but each call draws a new random prefab.
        /// </summary>
        private void CreateServelet(int ID, int amount, bool isHorizontal)
        {
            Skin skinToBuild = _containter.SkinConfig.Skins[ID];
            switch (amount)
            {
                case 1:
                    CreateServelet(skinToBuild.Body.OneCell.GetRandomServelet());
                    break;
                case 2:
                    CreateServelet(isHorizontal
                        ? skinToBuild.Body.Horizontal.TwoCells.GetRandomServelet()
                        : skinToBuild.Body.Verticale.TwoCells.GetRandomServelet());
                    break;
                case 3:
                    CreateServelet(isHorizontal
                        ? skinToBuild.Body.Horizontal.ThreeCells.GetRandomServelet()
                        : skinToBuild.Body.Verticale.ThreeCells.GetRandomServelet());
                    break;
                case 4:
                    CreateServelet(isHorizontal
                        ? skinToBuild.Body.Horizontal.FourCells.GetRandomServelet()
                        : skinToBuild.Body.Verticale.FourCells.GetRandomServelet());
                    break;
                default:
                    throw new Exception("Unsupported amount of cells");
            }
        }

        /// <summary>
        /// The previous servelete is destroyed first, so at most one exists per controller. It is
        /// parented to this object's parent, so it sits beside the body, 0.23 forward in local
        /// space.
        /// </summary>
        private void CreateServelet(GameObject prefab)
        {
            if (_servelete != null)
            {
                Destroy(_servelete.gameObject);
            }

            GameObject servelet = Instantiate(prefab);
            servelet.transform.parent = transform.parent;
            servelet.transform.localPosition = Vector3.forward * 0.23f;
            _servelete = servelet;
        }
    }
}
