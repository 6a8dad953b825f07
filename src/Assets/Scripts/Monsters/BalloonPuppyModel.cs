/*
 * Defines a harmless monster that paces, hops and can be held on a tether. Move has two paths:
 * while tetherInfo is set, the model copies its position and velocity from the tether's rigid
 * body; otherwise, in the IDLE state, it walks back and forth and sometimes hops in place.
 * PlayAnimation is the only code here that changes behaviorState or sets facing from outside. The
 * nested view flips the sprite from facingRight and updates the tether each frame, and Undraw
 * removes the tether and clears tetherInfo.
 */
using System;
using UnityEngine;

public class BalloonPuppyModel : MonsterModel{
	public const float BALLOON_PUPPY_WIDTH=0.98f;
	public const float BALLOON_PUPPY_HEIGHT=0.8f;

	public bool facingRight;
	public float paceTimer;
	public float hopYAccel;
	public bool hopping;
	public float preHopY;
	private BalloonPuppyModel.BehaviorStates behaviorState;
	
	public BalloonPuppyModel(LevelModel level,float startX,float startY):base(level,startX,startY){
		dead=false;
		
		type="balloon_puppy";
		
		shadowScale=1f;
	}
	
	public override void Damage(Pow pow){
	}
	
	public override void Draw(){
		this.view=new BalloonPuppyView(this,this.position.x,this.position.y);
	}

	public override Rect GetHitbox(){
		Rect result=new Rect(this.position.x-(BalloonPuppyModel.BALLOON_PUPPY_WIDTH*0.5f),this.position.y,BalloonPuppyModel.BALLOON_PUPPY_WIDTH,BalloonPuppyModel.BALLOON_PUPPY_HEIGHT);
		return result;
	}

	public override void Move(bool blockControls){
		// Converts this frame's time into fixed-step units; at 60 fps with a 0.02 s fixed step,
		// 0.0167/0.02 gives about 0.83.
		float deltaTimeRate=Time.deltaTime/Time.fixedDeltaTime;
		if(this.tetherInfo!=null){
			// On about one frame in twelve, pushes the tethered body slightly to the right.
			if(UnityEngine.Random.Range(0,12)==0){
				this.tetherInfo.rigidBody.AddForce(new Vector2(2f,0f));
			}
			this.velocity=this.tetherInfo.rigidBody.velocity;
			this.position=this.tetherInfo.rigidBody.position;
			// Matching prePosition to position means interpolation cannot blend from an earlier
			// untethered spot.
			this.prePosition=this.position;
			this.hopping=false;
			return;
		}
		if(this.behaviorState==BalloonPuppyModel.BehaviorStates.IDLE){
			if(!this.hopping){
				this.paceTimer+=deltaTimeRate;
				if(this.facingRight){
					this.velocity.x=1f;
				}else{
					this.velocity.x=-1f;
				}
				// At one unit per fixed step, the puppy walks about 68 steps in each direction
				// before turning.
				if(this.paceTimer>=68f){
					this.facingRight=!this.facingRight;
					this.paceTimer=0f;
				}
				// Each non-hopping idle frame has a 1-in-30 chance of starting a hop.
				if(UnityEngine.Random.Range(0,30)==0){
					this.hopping=true;
					this.velocity.x=0f;
					this.hopYAccel=6f;
					this.preHopY=this.position.y;
					if(this.level.IsInCamera(this,0f)){
						SoundManager.PlaySound(this.level.gm.soundManager.puppySound,this.view.audioSource,0.4f,0.6f,0.9f,1.1f,true,this.position);
					}
				}
			}else{
				// hopYAccel falls from 6 to -6, so velocity.y rises and then falls; at one unit
				// per step the hop takes 12 steps.
				this.hopYAccel-=deltaTimeRate;
				if(this.hopYAccel<=-6f){
					this.hopYAccel=0f;
					this.hopping=false;
					// Snapping back to preHopY keeps uneven frame times from slowly shifting the
					// resting height.
					this.position.y=this.preHopY;
				}
				this.velocity.x=0f;
				this.velocity.y=this.hopYAccel;
			}
		}
		// In CAPTURED, velocity is left alone, and Capture has already zeroed it.
		this.FixedUpdateMovement();
	}

	public override void OnDamageChris(){
	}

	public override bool CanHurtChris(){
		return false;
	}

	public override void PlayAnimation(string animationName){
		if(animationName=="Idle"){
			this.behaviorState=BalloonPuppyModel.BehaviorStates.IDLE;
		}else if(animationName=="Turn Left"){
			this.facingRight=false;
		}else if(animationName=="Turn Right"){
			this.facingRight=true;
		}else if(animationName=="Capture"){
			this.behaviorState=BalloonPuppyModel.BehaviorStates.CAPTURED;
			this.velocity=new Vector2(0f,0f);
		}
	}

	public override MonsterModel.Sharpness GetSharpness(){
		return MonsterModel.Sharpness.BOUNCY;
	}

	public override bool BlocksSpells(){
		return false;
	}

	public override bool CanBeLightninged(){
		return false;
	}

	private class BalloonPuppyView : MonsterView{
		private BalloonPuppyModel balloonPuppyModel;
		public float frame;
		
		public BalloonPuppyView(BalloonPuppyModel monsterModel,float startX,float startY):base(monsterModel,startX,startY){
			this.balloonPuppyModel=monsterModel;
		}
		
		public override void Update(){
			if(this.balloonPuppyModel.tetherInfo==null){
				this.monsterPrefab.transform.position=monsterModel.GetInterpolatedUpdatePosition();
			}
			if(this.balloonPuppyModel.facingRight){
				this.spriteRenderer.flipX=true;
			}else{
				this.spriteRenderer.flipX=false;
			}
			this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.balloonVillager[6];
			this.UpdateShadingAndLighting(null,null,false,false,1f);
			if(this.balloonPuppyModel.tetherInfo!=null){
				TetherUtil.UpdateTether(this.balloonPuppyModel.tetherInfo);
			}
		}

		public override void Undraw(){
			base.Undraw();
			if(this.balloonPuppyModel.tetherInfo!=null){
				TetherUtil.RemoveTether(this.balloonPuppyModel.tetherInfo);
			}
			// Cleared even when already null, so Move takes the untethered path afterwards.
			this.balloonPuppyModel.tetherInfo=null;
		}
	}
	
	private enum BehaviorStates{
		IDLE,
		CAPTURED
	}
}
