/*
 * An enemy with a shell that it drops once its health falls below a set share of its starting
 * value. ChangeHealth keeps currentPercent up to date. The loop-complete handler and Attack read
 * it to choose between walking, a sitting attack, or a jump that spawns a blast effect. After the
 * jump, the rider attacks the main character if it is touching it, or else runs on in its naked
 * run state, at doubled speed when that option is set.
 */
using UnityEngine;
using System;
using DragonBones;
using UnityEngine.UI;

public class LarvaRiderCharacter : EnemyCharacter
{
    
    [SerializeField]
    ArmatureComponentRemoveScript BlastAnimation;

    [SerializeField]
    protected string blastState;

    [Range(1, 99)]
    [SerializeField]
    const int removeShellPercent=50;

    [SerializeField]
    int currentPercent;
    [SerializeField]
    double origionalHealth;

    [SerializeField]
    protected string nakedRunState="Run";

    [SerializeField]
    protected string jumpState="Jump";

    [SerializeField]
    string currentState;

    [SerializeField]
    protected string sittingAttack="Ride_Attack";

    [SerializeField]
    protected bool makeSpeedDouble;
	
	public override void Initialize(int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot, int coins, int elixierPoints)
    {
        base.Initialize(id, name, health, canFly, speed, interval, damage, stopAt, canShoot, coins, elixierPoints);
        origionalHealth=health;
        // origionalHealth was just set to health, so the ratio is 1 and currentPercent starts at
        // 100.
        currentPercent=(int)(origionalHealth/health)*100;
        currentState=string.Empty;
    }

    protected override void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch(type)
        {
            case DragonBones.EventObject.LOOP_COMPLETE:
                // Each completed attack or sitting-attack loop calls publishEvent with this enemy.
                if(eventObject.animationState.name==attackState||eventObject.animationState.name==sittingAttack)
                {
                    publishEvent(this);
                }
                else if(eventObject.animationState.name==walkState)
                {
                    // At or above 50 percent the walk keeps looping. Below it the rider stops,
                    // jumps and spawns the blast; for example, 90 of 200 health gives 45 and drops
                    // the shell.
                    if(currentPercent>=removeShellPercent)
                    {
                        currentState=walkState;
                        animator.Play(walkState, 1);
                    }
                    else
                    {
                        canMove=false;
                        currentState=jumpState;
                        animator.Play(jumpState, 1);
                        if(BlastAnimation!=null)
                        {
                            ArmatureComponentRemoveScript armatureComponentRemoveScript=Instantiate(BlastAnimation, transform.position, Quaternion.identity);
                            if(armatureComponentRemoveScript!=null)
                            {
                                armatureComponentRemoveScript.Initialize(blastState);
                            }
                        }
                    }
                }
                else if(eventObject.animationState.name==deathState)
                {
                    RemoveGameObject();
                }
                else if(eventObject.animationState.name==jumpState)
                {
                    // When the jump ends, touching the main character leads straight to an attack;
                    // otherwise movement resumes in the run state.
                    if(collidingWithMainChar)
                    {
                        currentState=attackState;

                        animator.Play(attackState, -1);
                        if(attackSound!=null)
                        {
                            SFXManager.Instance.PlaySound(attackSound, false, false);
                        }
                    }
                    else
                    {
                        canMove=true;
                        if(makeSpeedDouble)
                        {
                            // Doubles the current speed value in place when the flag is set.
                            speed*=2f;
                        }
                        currentState=nakedRunState;
                        animator.Play(nakedRunState, -1);
						if(walkSound!=null)
                        {
                            SFXManager.Instance.PlaySound(walkSound, false, false);
                        }
                    }
                }
                else if(eventObject.animationState.name==nakedRunState && walkSound!=null)
                {
                    // The walk sound plays again on every run loop.
                    SFXManager.Instance.PlaySound(walkSound, false, false);
                }
                break;
        }
    }

    protected override void Attack()
    {
        // This test is strictly above 50, so at exactly 50 percent the walk keeps looping but
        // Attack no longer sits. A rider already in a sitting attack when the threshold is crossed
        // jumps and blasts, as in the walk case.
        if(currentPercent>removeShellPercent)
        {
            currentState=sittingAttack;
            animator.Play(sittingAttack, -1);
            if(attackSound!=null)
            {
                SFXManager.Instance.PlaySound(attackSound, false, false);
            }
        }
        else if(currentState==sittingAttack)
        {
            canMove=false;
            currentState=jumpState;
            animator.Play(jumpState, 1);
            if(BlastAnimation!=null)
            {
                ArmatureComponentRemoveScript armatureComponentRemoveScript=Instantiate(BlastAnimation, transform.position, Quaternion.identity);
                if(armatureComponentRemoveScript!=null)
                {
                    armatureComponentRemoveScript.Initialize(blastState);
                }
            }
        }
        else
        {
            // Once the shell is gone, the plain attack state plays.
            currentState=attackState;
            animator.Play(attackState, -1);
            if(attackSound!=null)
            {
                SFXManager.Instance.PlaySound(attackSound, false, false);
            }
        }
        
    }

    protected override void ChangeHealth()
    {
        // Recomputed as a float ratio before the base update; 30 of 120 health gives 25.
        currentPercent=(int)((float)health/(float)origionalHealth*100f);
        base.ChangeHealth();
    }
}
