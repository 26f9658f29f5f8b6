/*
 * Drives the eye and body Spine skeletons held by the sibling ShipGraphicsContainter: it applies
 * skins from the config, plays paired eye/body state animations, and sends both back to idle when
 * the current eye animation completes. SetAnimationSettings or SetTypeOfEyes must supply settings
 * first; until then every Play method returns without doing anything. The container is fetched
 * lazily in each public method because callers may reach them before Start has run. Start turns
 * looping off and subscribes to the eye track's Complete event, and OnDestroy removes that
 * subscription.
 */
using System;
using Animations.Spine;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

namespace Animations.Spine
{
    [RequireComponent(typeof(com.Common.ShipGraphicsContainter))]
    public class SpineAnimationController : MonoBehaviour
    {
        /// <summary>
        /// Name of the last eye animation requested; OnCompleteAnimation compares against it so a
        /// completion from an animation that was already replaced does not trigger idle.
        /// </summary>
        private string _currentEyeAnimationName = string.Empty;
        private SpineAnimationSettings _animationSettings;
        private com.Common.ShipGraphicsContainter _containter;

        /// <summary>
        /// Needs the container to be set, either by Start or by one of the setup methods.
        /// </summary>
        public Vector3 EyesPostion => _containter.SkeletonAnimationEyes.transform.position;

        private void Start()
        {
            _containter = GetComponent<com.Common.ShipGraphicsContainter>();
            // With looping off, an animation assigned through AnimationName plays once, so hit,
            // miss and out end and let Complete fire.
            _containter.SkeletonAnimationBody.loop = false;
            _containter.SkeletonAnimationEyes.loop = false;
            // Only the eye track is watched; its completion restarts idle on both skeletons.
            _containter.SkeletonAnimationEyes.AnimationState.Complete += OnCompleteAnimation;
        }

        private void OnDestroy()
        {
            // Start may never have run, or the Spine components may already be gone, so
            // unsubscribing is skipped in those cases.
            if (_containter == null || _containter.SkeletonAnimationEyes == null || _containter.SkeletonAnimationEyes.AnimationState == null)
            {
                return;
            }

            _containter.SkeletonAnimationEyes.AnimationState.Complete -= OnCompleteAnimation;
        }

        /// <summary>
        /// Picks settings by cell count (falling back to the first entry) and applies both skins;
        /// unlike SetAnimationSettings it neither checks skeleton assets nor starts idle. Setting
        /// initialSkinName as well lets a reinitialised skeleton come back with the same skin.
        /// </summary>
        public void SetTypeOfEyes(int amountOfCells)
        {
            if (_containter == null)
            {
                _containter = GetComponent<com.Common.ShipGraphicsContainter>();
            }
            _animationSettings = _containter.AnimationConfig.GetSkinForShip(amountOfCells);
            _containter.SkeletonAnimationEyes.Skeleton.SetSkin(_animationSettings.Eyes.AnimationSkinName);
            _containter.SkeletonAnimationEyes.initialSkinName = _animationSettings.Eyes.AnimationSkinName;
            _containter.SkeletonAnimationBody.Skeleton.SetSkin(_animationSettings.Body.AnimationSkinName);
            _containter.SkeletonAnimationBody.initialSkinName = _animationSettings.Body.AnimationSkinName;
        }

        public Bone GetMovingBone()
        {
            // Looks the bone up by name on the body skeleton; Spine's FindBone returns null when
            // no bone has that name.
            return _containter.SkeletonAnimationBody.skeleton.FindBone("CANDY");
        }

        public Transform GetSpineBody()
        {
            return _containter.SkeletonAnimationBody.transform;
        }

        /// <summary>
        /// Because looping is off, idle also completes and comes back here, so idle replays itself,
        /// each time with a new random speed from SetAnimation.
        /// </summary>
        private void OnCompleteAnimation(TrackEntry trackEntry)
        {
            if (trackEntry.IsComplete)
            {
                if (_currentEyeAnimationName == trackEntry.animation.Name || string.IsNullOrEmpty(_currentEyeAnimationName))
                {
                    PlayIdle();
                }
            }
        }

        /// <summary>
        /// The z coordinate is fixed at -3.3 whatever the caller passes. Any running eye tween is
        /// finished first. If the eyes are within 0.1 units nothing else happens; otherwise the
        /// given renderer is hidden until the eyes start moving.
        /// </summary>
        public void MoveEyesToPos(Vector3 pos, Renderer enableOnActive)
        {
            pos.z = -3.3f;
            var dist = Vector3.Distance(pos, _containter.SkeletonAnimationEyes.transform.position);
            _containter.SkeletonAnimationEyes.transform.DOComplete();
            if (dist > 0.1f)
            {
                enableOnActive.enabled = false;
                // Moving to the current position changes nothing and only serves as a 1.5 second
                // wait before the sound, the 0.4 second move and the 1.5x scale pulse (0.2 s up,
                // 0.2 s back).
                _containter.SkeletonAnimationEyes.transform.DOMove(_containter.SkeletonAnimationEyes.transform.position, 1.5f).OnComplete(delegate
                    {
                        MusicManager.Instance.PlaySound(SoundType.MoveEyes, 0f);
                        _containter.SkeletonAnimationEyes.transform.DOMove(pos, 0.4f);
                        enableOnActive.enabled = true;
                        enableOnActive.transform.DOScale(Vector3.one * 1.5f, 0.2f).OnComplete(delegate
                        {
                            enableOnActive.transform.DOScale(Vector3.one, 0.2f);
                        });
                    }
                );
            }
        }

        /// <summary>
        /// Only skins are swapped here, never skeleton data, so settings whose assets differ from
        /// the ones already on the components are refused with an exception before anything
        /// changes. The new skins are then applied and idle starts.
        /// </summary>
        public void SetAnimationSettings(SpineAnimationSettings animationSettings)
        {
            _animationSettings = animationSettings;

            if (_containter == null)
            {
                _containter = GetComponent<com.Common.ShipGraphicsContainter>();
            }


            if (_containter.SkeletonAnimationEyes.skeletonDataAsset != _animationSettings.Eyes.AssetData)
            {
                throw new Exception("AssetData of eyes Should be the same");
            }

            if (_containter.SkeletonAnimationBody.skeletonDataAsset != _animationSettings.Body.AssetData)
            {
                throw new Exception("AssetData of body should be the same");
            }

            _containter.SkeletonAnimationEyes.Skeleton.SetSkin(_animationSettings.Eyes.AnimationSkinName);
            _containter.SkeletonAnimationEyes.initialSkinName = _animationSettings.Eyes.AnimationSkinName;
            Debug.Log(_animationSettings.Eyes.AnimationSkinName);
            _containter.SkeletonAnimationBody.Skeleton.SetSkin(_animationSettings.Body.AnimationSkinName);
            _containter.SkeletonAnimationBody.initialSkinName = _animationSettings.Body.AnimationSkinName;
            PlayIdle();
        }

        public void PlayIdle()
        {
            if (_containter == null)
            {
                _containter = GetComponent<com.Common.ShipGraphicsContainter>();
            }

            // No settings yet means there are no animation names to play.
            if (_animationSettings == null)
            {
                return;
            }

            SetAnimation(_animationSettings.Eyes.States.Idle, _animationSettings.Body.States.Idle);
        }

        public void PlayHit()
        {
            if (_containter == null)
            {
                _containter = GetComponent<com.Common.ShipGraphicsContainter>();
            }

            if (_animationSettings == null)
            {
                return;
            }

            SetAnimation(_animationSettings.Eyes.States.Hit, _animationSettings.Body.States.Hit);
        }

        public void PlayMiss()
        {
            if (_containter == null)
            {
                _containter = GetComponent<com.Common.ShipGraphicsContainter>();
            }

            if (_animationSettings == null)
            {
                return;
            }

            SetAnimation(_animationSettings.Eyes.States.Miss, _animationSettings.Body.States.Miss);
        }

        public void PlayOut()
        {
            if (_containter == null)
            {
                _containter = GetComponent<com.Common.ShipGraphicsContainter>();
            }

            if (_animationSettings == null)
            {
                return;
            }

            SetAnimation(_animationSettings.Eyes.States.Out, _animationSettings.Body.States.Out);
        }


        /// <summary>
        /// Assigning AnimationName starts each animation on track 0, which GetCurrent(0) then
        /// reads. Both tracks restart at time 0 and share one random speed between 0.7 and 1.3, so
        /// the eyes and body stay in step; at 1.3 a one-second animation ends after about 0.77 s.
        /// </summary>
        private void SetAnimation(string eyeAnimationName, string bodyAnimationName)
        {
            if (_containter == null)
            {
                _containter = GetComponent<com.Common.ShipGraphicsContainter>();
            }
            _currentEyeAnimationName = eyeAnimationName;
            _containter.SkeletonAnimationEyes.AnimationName = eyeAnimationName;
            _containter.SkeletonAnimationBody.AnimationName = bodyAnimationName;
            var time = 0f;
            var scale = UnityEngine.Random.RandomRange(0.7f, 1.3f);
            _containter.SkeletonAnimationEyes.AnimationState.GetCurrent(0).TrackTime = time;
            _containter.SkeletonAnimationEyes.AnimationState.GetCurrent(0).TimeScale = scale;
            _containter.SkeletonAnimationBody.AnimationState.GetCurrent(0).TrackTime = time;
            _containter.SkeletonAnimationBody.AnimationState.GetCurrent(0).TimeScale = scale;

        }
    }
}
