/*
 * Holds a ship's eye and body Spine skeletons and its config assets, which
 * SpineAnimationController reads. On enable it can place the eyes 0.33 units above the body and 2
 * units along negative z at 0.8 scale. Each frame it enables both skeleton components only while
 * the body renderer is visible, so Spine stops animating off screen.
 */
using Animations.Spine;
using Skin.Spine;
using Spine.Unity;
using UnityEngine;

namespace com.Common
{
    public class ShipGraphicsContainter : MonoBehaviour
    {
        public SpineAnimationConfig AnimationConfig;
        public SpineSkinConfig SkinConfig;
        public int IdSkin;
        public SkeletonAnimation SkeletonAnimationEyes;
        public SkeletonAnimation SkeletonAnimationBody;
        MeshRenderer _rendererEyes;
        Renderer _rendererBody;

        public bool NeefOffcet = true;
        bool _isShowingAnimation;

        private void OnEnable()
        {
            // Starting as shown means the first Update disables both skeletons if the body is not
            // yet visible.
            _isShowingAnimation = true;
            if (NeefOffcet)
            {
                SkeletonAnimationEyes.transform.position = SkeletonAnimationBody.transform.position +
                    Vector3.up * 0.33f + Vector3.forward * -2;
                SkeletonAnimationEyes.transform.localScale = Vector3.one * 0.8f;
            }

            _rendererBody = SkeletonAnimationBody.GetComponent<Renderer>();
        }

        private void Update()
        {
            // Renderer.isVisible counts any camera, and the components are toggled only when
            // visibility changes.
            if (_rendererBody.isVisible != _isShowingAnimation)
            {
                _isShowingAnimation = _rendererBody.isVisible;
                SkeletonAnimationEyes.enabled = _isShowingAnimation;
                SkeletonAnimationBody.enabled = _isShowingAnimation;
            }
        }
    }
}
