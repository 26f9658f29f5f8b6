/*
 * Fires a projectile at a board position: it spawns a random effect's bullet 10 units away in the
 * plane and 10 units back in z, tweens it to the target over 0.6 s, then on arrival either lands
 * it as a sprite (hit) or hides it and plays a particle (miss). The callback gets the bullet after
 * arrival, or null when the target is within 0.5 units of an earlier bullet; a shot within 0.2 s
 * of the previous one returns with no callback at all. Every spawned bullet is added to
 * _listOfFiredBullets, which Fire only checks.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace com.Graphics.Animations
{
    public class ShotFire : MonoBehaviour
    {
        [SerializeField] private HitEffectConfig _hitEffectConfig;

        private readonly List<GameObject> _listOfFiredBullets =
            new List<GameObject>();

        /// <summary>
        /// Starting at MinValue lets the first shot pass the rate check.
        /// </summary>
        private DateTime _lastFire = DateTime.MinValue;

        #region Public Methods

        public void Fire(Vector3 pos, bool isHit, bool isFromRight, bool isOnEnemyBoard, Action<GameObject> callBack)
        {
            if (!CanShoot(callBack,pos))
            {
                return;
            }

            var random = GetRandom(isFromRight);
            HitEffectConfig.Effect effect = null;
            var lastBullet = GetBullet(pos, random,out effect);

            //Events after fire; each shot keeps its own particle
            var particle = Instantiate(effect.Particle);
            particle.SetActive(false);

            var tweenTime = 0.6f;
            var anim = lastBullet.GetComponent<MeshAnimation>();
            anim.StartAnimationWithTime(tweenTime);
            // The spawn z of -8 becomes -10 here, so the bullet travels in depth as well as
            // across.
            lastBullet.transform.position += Vector3.back * 2;

            anim.SetGraphicsToFly();
            lastBullet.transform.DOMove(pos, tweenTime).OnComplete(delegate
            {
                // The landing style depends on side and board: from the left on the enemy board
                // the sprite appears at once; from the left elsewhere it hides at 0.6 s and shows
                // at 2 s; from the right the scale-down path with the creme sprite is used.
                if (isHit)
                {
                    if (!isFromRight)
                    {
                        if (isOnEnemyBoard)
                        {
                            anim.SetFromRandomSprites();
                            anim.StartPomp();
                        }
                        else
                        {
                            anim.SetFromRandomSprites(0.6f, 2f);
                            anim.StartPomp(2);
                        }
                    }
                    else
                    {
                        anim.SetFromRandomSprites(0.2f, 1.2f, true, true);
                        anim.StartPomp(1, true);
                    }

                    // A hit shows no particle, so it goes at once.
                    Destroy(particle);
                    callBack.Invoke(lastBullet);
                }
                else
                {
                    // Switching the particle off and on restarts it from the start, and it is
                    // destroyed after 10 seconds.
                    particle.gameObject.SetActive(false);
                    particle.gameObject.SetActive(true);
                    lastBullet.gameObject.SetActive(false);
                    particle.transform.position = lastBullet.transform.position;
                    Destroy(particle, 10);
                    callBack.Invoke(lastBullet);
                }
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The distance check runs first and reports a refusal through the callback; the rate check
        /// after it refuses without any callback.
        /// </summary>
        private bool CanShoot(Action<GameObject> callBack, Vector3 pos)
        {
            for (var i = 0; i < _listOfFiredBullets.Count; i++)
            {
                var distance = Vector3.Distance(_listOfFiredBullets[i].transform.position, pos);
                if (distance < 0.5f)
                {
                    callBack.Invoke(null);
                    return false;
                    
                }
            }
            // Wall-clock time is used, so Time.timeScale does not affect the 0.2 s gap.
            if ((DateTime.Now - _lastFire).TotalSeconds < 0.2f)
            {
                return false;
            }

            _lastFire = DateTime.Now;
            return true;
        }

        private GameObject GetBullet(Vector3 pos, Vector2 random,out HitEffectConfig.Effect effectOut)
        {
            var effect = _hitEffectConfig.GetRandomEffect();
            var lastBullet = Instantiate(effect.MeshAnimation.gameObject);
            _listOfFiredBullets.Add(lastBullet);
            lastBullet.gameObject.SetActive(true);
            lastBullet.transform.position = pos + new Vector3(random.x, random.y, -8);
            effectOut = effect;
            return lastBullet;
        }

        private Vector2 GetRandom(bool isFromRight)
        {
            // The normalised point lies on a circle of radius 10, and only the sign of x is forced
            // by side, e.g. (-6, 8) becomes (6, 8) when firing from the right.
            var random = UnityEngine.Random.insideUnitCircle.normalized * 10;
            if (isFromRight)
            {
                random.x = Math.Abs(random.x);
            }
            else
            {
                random.x = Math.Abs(random.x) * -1;
            }

            return random;
        }

        #endregion
    }
}
