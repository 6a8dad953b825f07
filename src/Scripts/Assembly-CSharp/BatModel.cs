using UnityEngine;

public class BatModel : MonsterModel{
	public const float BAT_WIDTH=1.2f;
	public const float BAT_HEIGHT=0.8f;

	public bool facingRight;
	public bool thrown;
	public float hoverFrame;
	private bool isPortal;

	public BatModel(LevelModel level,float startX,float startY):base(level,startX,startY){
		dead=false;
		
		type="bat";
		
		shadowScale=1f;
		infront=true;
	}

	public override void Damage(Pow pow){
		if(this.isPortal){
			return;
		}
		if(!dead){
			PlayDamageSound();
			this.velocity.x=pow.xforce*0.75f;
			this.velocity.y=pow.yforce*0.75f;
			dead=true;
		}
	}

	public override void Draw(){
		this.view=new BatView(this,this.position.x,this.position.y);
	}

	public override Rect GetHitbox(){
		Rect result=new Rect(this.position.x-BatModel.BAT_WIDTH*0.5f,this.position.y-BatModel.BAT_HEIGHT*0.5f,BatModel.BAT_WIDTH,BatModel.BAT_HEIGHT);
		return result;
	}

	public override void Move(bool blockControls){
		float deltaTimeRate=Time.deltaTime/Time.fixedDeltaTime;
		if(this.isPortal){
			this.velocity=new Vector2(0f,0f);
			return;
		}
		if(!this.dead){
			if(this.thrown){
				this.facingRight=this.velocity.x>0f;
			}else{
				this.hoverFrame+=Time.deltaTime;
				if(this.hoverFrame>2f){
					this.hoverFrame-=2f;
				}
				float speed=3f;
				if(this.level.gm.gameData.IsMeanMode()){
					speed=5f;
				}
				Vector2 center=this.level.chris.GetHitbox(false).center;
				bool chasing=this.level.chris.DeathState==ChrisModel.DeathStateEnum.ALIVE&&Vector2.Distance(center,this.position)<10f;
				if(chasing){
					if(center.x>this.position.x+1.5f){
						this.facingRight=true;
					}else if(center.x<this.position.x-1.5f){
						this.facingRight=false;
					}
				}
				if(this.facingRight){
					this.velocity.x=speed;
				}else{
					this.velocity.x=-speed;
				}
				this.velocity.y=Mathf.Sin(this.hoverFrame*Mathf.PI)*2f;
				if(chasing){
					this.velocity.y+=Mathf.Clamp((center.y-this.position.y)*2f,-2f,2f);
				}
				bool wallLeft=this.level.tiles.getObstacle(this.position.x-BatModel.BAT_WIDTH*0.5f-0.05f,this.position.y,false,true,false);
				bool wallRight=this.level.tiles.getObstacle(this.position.x+BatModel.BAT_WIDTH*0.5f+0.05f,this.position.y,false,true,false);
				bool floorBelow=this.level.tiles.getObstacle(this.position.x,this.position.y-BatModel.BAT_HEIGHT*0.5f-0.1f,false,false,true);
				bool ceilingAbove=this.level.tiles.getObstacle(this.position.x,this.position.y+BatModel.BAT_HEIGHT*0.5f+0.1f,true,false,false);
				if(this.velocity.x<0f&&wallLeft){
					this.facingRight=true;
					this.velocity.x=speed;
				}else if(this.velocity.x>0f&&wallRight){
					this.facingRight=false;
					this.velocity.x=-speed;
				}
				if(this.velocity.y<0f&&floorBelow){
					this.velocity.y=0f;
				}
				if(this.velocity.y>0f&&ceilingAbove){
					this.velocity.y=0f;
				}
			}
		}else{
			this.velocity.y-=1f*deltaTimeRate*0.75f;
			if(this.velocity.y<-14f){
				this.velocity.y=-14f;
			}
		}
		this.FixedUpdateMovement();
	}

	public override void OnDamageChris(){
	}

	public override void PlayAnimation(string animationName){
		if(animationName=="Portal"){
			this.isPortal=true;
		}else if(animationName=="Unportal"){
			this.isPortal=false;
		}
	}

	public override void Deactivate(){
		base.Deactivate();
		if(this.dead||this.thrown){
			this.level.RemoveMonster(this);
		}
	}

	public override MonsterModel.Sharpness GetSharpness(){
		return MonsterModel.Sharpness.SHARP;
	}

	public override bool CanHurtChris(){
		if(this.isPortal){
			return false;
		}
		return true;
	}

	private class BatView : MonsterView{
		private BatModel batModel;
		private float frame;

		public BatView(BatModel monsterModel,float startX,float startY):base(monsterModel,startX,startY){
			this.batModel=monsterModel;
		}
		
		public override void Update(){
			float deltaTimeRate=Time.deltaTime/Time.fixedDeltaTime;
			this.monsterPrefab.transform.position=monsterModel.GetInterpolatedUpdatePosition();
			if(this.monsterModel.IsDead()){
				this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.bat[4];
				if(this.monsterModel.velocity.x<0f){
					this.spriteRenderer.flipX=false;
				}else{
					this.spriteRenderer.flipX=true;
				}
			}else{
				this.spriteRenderer.flipX=!this.batModel.facingRight;
				if(!this.batModel.isPortal){
					this.frame+=deltaTimeRate;
					if(this.frame>12f){
						this.frame-=12f;
						if(!this.audioSource3.isPlaying&&this.monsterModel.level.IsInCameraStrict(this.monsterModel,0f)){
							SoundManager.PlaySound(this.monsterModel.level.gm.soundManager.wingFlapSound,this.audioSource3,0.2f,0.3f,1.3f,1.5f,true,this.monsterModel.position);
						}
					}
				}
				if(this.frame<3f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.bat[0];
				}else if(this.frame<6f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.bat[1];
				}else if(this.frame<9f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.bat[2];
				}else{
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.bat[3];
				}
			}
			this.UpdateShadingAndLighting(null,null,false,false,1f);
		}
	}
}
