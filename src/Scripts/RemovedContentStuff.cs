/*
 * Gameplay components for a magnet that captures projectiles and a dagger that blinks its wielder.
 * When a projectile hits its surface, MagnetProjectileAffect zeroes the projectile's gravity,
 * damps its speed and attaches MoveTransformMagnetTag with copied force and drag settings, and
 * that tag pulls the projectile toward targetPosition every frame. When an attack lands,
 * BlinkDaggerEnhanced plays particles and sound, shows a speech bubble on the wielder or its
 * target, and blinks after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UFoxLib;

using Landfall.TABS;

namespace RemovedContentMod
{
    //move to an object
    public class MoveTransformMagnetTag : MonoBehaviour
    {
        public Transform m_targetPos;
        public float m_force;
        public AnimationCurve forceOverTime;
        private MoveTransform m_move;
        private float m_counter;
        public float counterMultiplier;
        public float dragMultiplier;
        public AnimationCurve dragOverTime;


        // Start is called before the first frame update
        void Start()
        {
            m_move = this.GetComponent<MoveTransform>();
        }

        // Update is called once per frame
        void Update()
        {
            if (m_targetPos)
            {
                // m_counter counts seconds since the tag was added. The force curve reads it
                // scaled by counterMultiplier, while the drag curve reads it unscaled.
                m_counter += Time.deltaTime;
                float distance = Vector3.Distance(this.transform.position, m_targetPos.position);
                m_move.velocity += (m_targetPos.position - this.transform.position).normalized * m_force * Time.deltaTime * forceOverTime.Evaluate(m_counter * counterMultiplier);
                // Drag removes a fraction of the current velocity each frame. With deltaTime 0.02,
                // dragMultiplier 5 and a curve value of 1, the projectile loses 10% of its speed
                // this frame.
                m_move.velocity -= m_move.velocity * Time.deltaTime * dragMultiplier * dragOverTime.Evaluate(m_counter);
            }
        }
    }

    //tag the incoming projectiles
    public class MagnetProjectileAffect : ProjectileSurfaceEffect
    {
        public float force;
        public AnimationCurve m_forceOverTime;
        public float forceMultiplier;

        public Transform targetPosition;
        public AnimationCurve m_dragOverTime;
        public float m_dragMultiplier;

        /// <summary>
        /// Returns false only when the component is disabled, and true otherwise, even for a
        /// projectile that already carries a tag.
        /// </summary>
        public override bool DoEffect(HitData hit, GameObject projectile)
        {
            if (!this.enabled)
            {
                return false;
            }
            else
            {
                var moveTransform = projectile.GetComponent<MoveTransform>();
                var teamHolder = projectile.GetComponent<TeamHolder>();
                // The tag check means each projectile is captured once, so a second hit neither
                // calls SwitchTeam again nor adds a second pull.
                if (moveTransform && moveTransform.gameObject.GetComponent<MoveTransformMagnetTag>() == null) {
                    if (teamHolder)
                    {
                        teamHolder.SwitchTeam();
                    }
                    // With gravity at zero, only the magnet pull and the drag shape the
                    // projectile's path from here on.
                    moveTransform.gravity = 0f;
                    // Damps the speed once at capture. At deltaTime 0.02 the lerp factor is 0.16,
                    // which leaves 84% of the old velocity.
                    moveTransform.velocity = Vector3.Lerp(moveTransform.velocity, Vector3.zero, Time.deltaTime * 8f);
                    var magnetScript = moveTransform.gameObject.AddComponent<MoveTransformMagnetTag>();
                    magnetScript.m_targetPos = targetPosition;
                    magnetScript.m_force = force;
                    magnetScript.forceOverTime = m_forceOverTime;
                    magnetScript.counterMultiplier = forceMultiplier;
                    magnetScript.dragMultiplier = m_dragMultiplier;
                    magnetScript.dragOverTime = m_dragOverTime;
                }
                return true;
            }

        }
    }

    //a new attack effect that blinks the user when the weapon lands
    public class BlinkDaggerEnhanced : AttackEffect
    {
        public ParticleSystem blinkPart;
        public float delay = 0.05F;
        private MeleeWeapon weapon;
        private Unit self;
        /// <summary>
        /// ParticleSystem modules are write-through struct handles, so setting skinnedMeshRenderer
        /// on this copy changes blinkPart itself.
        /// </summary>
        ParticleSystem.ShapeModule shape;
        public PlaySoundEffect soundPlayer;
        public float soundPitch = 1F;

        public UnitEffectBase addToTarg;
        public UnitEffectBase addToSelf;



        // Start is called before the first frame update
        void Start()
        {
            weapon = this.GetComponent<MeleeWeapon>();
            self = this.transform.root.GetComponent<Unit>();
            shape = blinkPart.shape;
            CheckForMesh();
        }

        /// <summary>
        /// Waits delay seconds before blinking, so the particles and sound start before the wielder
        /// moves.
        /// </summary>
        IEnumerator Go(Rigidbody target)
        {
            yield return new WaitForSeconds(delay);
            BlinkEffect.Blink(weapon.connectedData, target, weapon);
        }

        public void CheckForMesh()
        {
            SkinnedMeshRenderer coolMesh = self.transform.root.GetComponentInChildren<SkinnedMeshRenderer>();
            // Only a renderer tagged UnitMesh becomes the emission shape. Otherwise blinkPart
            // keeps the shape it already had.
            if (coolMesh && coolMesh.CompareTag("UnitMesh"))
            {
                shape.skinnedMeshRenderer = coolMesh;
            }
        }

        public override void DoEffect(Rigidbody target, Vector3 targetDir)
        {
            // Without connected weapon data or a target rigidbody, nothing plays: no particles, no
            // sound, no bubble and no blink.
            if (!weapon.connectedData)
            {
                return;
            }
            if (!target)
            {
                return;
            }
            blinkPart.Play();
            soundPlayer.Go();
            Chatter();
            StartCoroutine(Go(target));
            
        }
        public void Chatter()
        {
            // The integer Random.Range excludes 2, so rnd is 0 or 1 and each bubble has an even
            // chance.
            int rnd = UnityEngine.Random.Range(0, 2);
            if (rnd == 0)
            {
                BubbleSelf();
                return;
            }
            if (rnd == 1)
            {
                BubbleTarg();
                return;
            }
        }
        public void BubbleSelf()
        {
            if (self != null && !self.data.Dead)
            {
                DataHandler target = self.data.targetData;
                // The bubble appears only while the wielder is alive and its current target exists
                // and is alive.
                if (target && target.Dead)
                {
                    return;
                }
                if (!target)
                {
                    return;
                }
                // When AddEffectToTarget returns null, a fresh instance is created under the
                // unit's root, then placed and started. A non-null result gets Ping instead.
                UnitEffectBase unitEffectBase = UnitEffectBase.AddEffectToTarget(self.transform.gameObject, addToSelf);
                if (unitEffectBase == null)
                {
                    unitEffectBase = UnityEngine.Object.Instantiate<UnitEffectBase>(addToSelf, self.transform.root);
                    unitEffectBase.transform.SetPositionAndRotation(self.transform.position, Quaternion.LookRotation(self.data.mainRig.position));
                    unitEffectBase.DoEffect();
                }
                else
                {
                    unitEffectBase.Ping();
                }
            }
        }
        public void BubbleTarg()
        {
            // Applies the same add-or-ping steps as BubbleSelf to the target's effect and
            // transform, and checks only that the target exists and is alive.
            DataHandler target = self.data.targetData;
            if (target && target.Dead)
            {
                return;
            }
            if (!target)
            {
                return;
            }
            UnitEffectBase unitEffectBase = UnitEffectBase.AddEffectToTarget(target.transform.gameObject, addToTarg);
            if (unitEffectBase == null)
            {
                unitEffectBase = UnityEngine.Object.Instantiate<UnitEffectBase>(addToTarg, target.transform.root);
                unitEffectBase.transform.SetPositionAndRotation(target.transform.position, Quaternion.LookRotation(target.mainRig.position));
                unitEffectBase.DoEffect();
            }
            else
            {
                unitEffectBase.Ping();
            }
        }
    }
}
