/*
 * Abstract base for objects in a level's monster list, projectiles and traps included. Subclasses
 * must provide movement, hitbox, damage, animation and drawing. The base gives overridable
 * defaults for lighting, sharpness, hurting Chris, spell blocking and hit immunity, and tracks the
 * active, dead and in-front flags. CheckForCollisionWithOtherMonster scans the level's monster
 * list for overlapping blockers.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MonsterModel : MovingModel {
	public string type;
	public string id;
	public string tag;
	protected bool active;
	public LevelModel level;
	protected bool dead;
	protected bool infront;
	public MonsterView view;
	public bool undrawn;
	public float hp, maxHp;
	public bool isProjectile;
	public bool isTrap;
	public float BlinkingInvulnerableTimer;
	public TetherUtil.TetherInfo tetherInfo;

	public float shadowScale = 1.0f;

	public MonsterModel(LevelModel level, float startX, float startY) : base(startX, startY) {
		this.level = level;
	}

	public abstract void Move(bool blockControls);
	public abstract Rect GetHitbox();
	public abstract void OnDamageChris();
	public abstract void Damage(Pow pow);
	public abstract void PlayAnimation(string animationName);
	public abstract void Draw();

	public virtual bool CheckMonsterPowsAsHitbox() { return false; }

	public virtual void Activate() {
		active = true;
	}

	public virtual void Deactivate() {
		active = false;
	}

	public virtual bool IsActive() {
		return active;
	}

	public bool IsDead() {
		return dead;
	}

	/// <summary>
	/// The undrawn flag ensures view.Undraw runs at most once, and a model with no view is still
	/// marked as undrawn.
	/// </summary>
	public void Undraw() {
		if (undrawn) {
			return;
		}
		undrawn = true;
		if (view != null) {
			view.Undraw();
		}
	}

	public virtual Sharpness GetSharpness() {
		return Sharpness.BOUNCY;
	}

	public void SetInFront(bool inFront) {
		infront = inFront;
	}

	public bool IsInFront() {
		return infront;
	}

	public virtual bool CanHurtChris() {
		return true;
	}

	public virtual bool CanBeLightninged() {
		return true;
	}

	public virtual float GetDamageToChrisLevel() {
		return 1f;
	}

	public virtual bool BlocksSpells() {
		return true;
	}

	public virtual Color GetLightColor() {
		return Color.black;
	}

	public virtual float GetLightRange() {
		return 0f;
	}

	/// <summary>
	/// Falls back to the model's position when no view exists yet.
	/// </summary>
	public virtual Vector2 GetLightCenter() {
		if (view == null) {
			return position;
		}
		return view.spriteRenderer.bounds.center;
	}

	public virtual int GetBossPortraitIndex() {
		return 0;
	}

	public virtual List<Rect> GetMonsterPows() {
		return null;
	}

	public virtual void ReflectProjectile() { }

	/// <summary>
	/// Immune when the monster does not block spells, cannot be lightninged, or is dead; the pow
	/// argument is not consulted here.
	/// </summary>
	public virtual bool IsImmuneToHits(Pow pow) {
		return (!BlocksSpells() || !CanBeLightninged() || dead);
	}

	public virtual bool IgnoresChrisInvulnerability() {
		return false;
	}

	/// <summary>
	/// Returns true at the first overlapping blocker. A blocker is any other monster that blocks
	/// spells or is a NinjaCatStarModel, is active, is not queued in monstersToRemove, and is not a
	/// projectile. The own hitbox is tested against the other monster's hitbox. If that misses and
	/// the other monster opts in through CheckMonsterPowsAsHitbox, it is tested against each rect
	/// from GetMonsterPows. The default there returns null, so opting in also requires overriding
	/// GetMonsterPows.
	/// </summary>
	protected bool CheckForCollisionWithOtherMonster() {
		Rect hitbox = GetHitbox();
		for (int i = 0; i < level.monsters.Count; i++) {
			MonsterModel other = level.monsters[i];
			if (other == this) {
				continue;
			}
			if (other.BlocksSpells() || other is NinjaCatStarModel) {
				if (other.IsActive()) {
					if (level.monstersToRemove.Contains(other)) {
						continue;
					}
					if (other.isProjectile) {
						continue;
					}
					Rect otherHitbox = other.GetHitbox();
					// standard hitbox
					bool result = hitbox.Overlaps(otherHitbox);
					if (!result && other.CheckMonsterPowsAsHitbox()) {
						var otherPows = other.GetMonsterPows();
						for (int j = 0; j < otherPows.Count; j++) {
							if (hitbox.Overlaps(otherPows[j])) {
								result = true;
								break;
							}
						}
					}
					if (result) {
						return true;
					}
				}
			}
		}
		return false;
	}

	protected void PlayDamageSound() {
		// Plays through view.audioSource, so view must be set before this runs.
		SoundManager.PlaySound(level.gm.soundManager.punchConnectSound, view.audioSource, 0.5f, 0.7f, 0.85f, 1.15f, true, position);
	}

	public virtual bool CanBounce() { return true; }

	public enum Sharpness {
		BOUNCY,
		BLUNT,
		SHARP,
		NUMB
	}
}
