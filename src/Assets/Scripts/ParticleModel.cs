/*
 * Simulates one visual particle in level space, whose look and behaviour come from public fields
 * that callers set after construction. Each FixedUpdate call advances a fractional frame counter
 * and applies gravity. It can then copy the velocity of level.chris, runs the inherited movement
 * step, and tests four tile probes in CheckCollisions before changing the scale. Landing zeroes
 * velocity and ay and sets landed, which stops both gravity and further collision tests. GetView
 * builds one ParticleView for this model on first call and returns that same instance afterwards.
 */
using UnityEngine;

public class ParticleModel : MovingModel
{
	/// <summary>
	/// Names accepted for type. The constructor stores whatever string it is given without checking
	/// it against this list, so a misspelt name is kept as is.
	/// </summary>
	public const string TYPE_GLASSES = "Glasses";
	public const string TYPE_POPPED_JALRANO_PIECE = "Popped Jalrano Piece";
	public const string TYPE_POPPED_JALRANO_PIECE2 = "Popped Jalrano Piece2";
	public const string TYPE_POPPED_JALRANO_PIECE3 = "Popped Jalrano Piece3";
	public const string TYPE_POPPED_JALRANO_PIECE4 = "Popped Jalrano Piece4";
	public const string TYPE_POPPED_JALRANO_PIECE5 = "Popped Jalrano Piece5";
	public const string TYPE_FORMING_FIREBALL0 = "Forming Fireball0";
	public const string TYPE_FORMING_FIREBALL1 = "Forming Fireball1";
	public const string TYPE_FORMING_FIREBALL2 = "Forming Fireball2";
	public const string TYPE_FIRESPARK1 = "Firespark1";
	public const string TYPE_FIRESPARK2 = "Firespark2";
	public const string TYPE_FIRESPARK3 = "Firespark3";
	public const string TYPE_FIREBALL_BURST = "Fireball Burst";
	public const string TYPE_SONIC_BOOM = "Sonic Boom";
	public const string TYPE_CHARGE_MAGIC_FIREBALL = "Charge Magic Fireball";
	public const string TYPE_CHARGE_MAGIC_CRYSTAL = "Charge Magic Crystal";
	public const string TYPE_CHARGE_MAGIC_THUNDER = "Charge Magic Thunder";
	public const string TYPE_CHARGED_MAGIC_FIREBALL = "Charged Magic Fireball";
	public const string TYPE_CHARGED_MAGIC_CRYSTAL = "Charged Magic Crystal";
	public const string TYPE_CHARGED_MAGIC_THUNDER = "Charged Magic Thunder";
	public const string TYPE_CRYSTAL_PIECE1 = "Crystal Piece1";
	public const string TYPE_CRYSTAL_PIECE2 = "Crystal Piece2";
	public const string TYPE_CRYSTAL_PIECE3 = "Crystal Piece3";
	public const string TYPE_CRYSTAL_PIECE4 = "Crystal Piece4";
	public const string TYPE_CRYSTAL_PIECE5 = "Crystal Piece5";
	public const string TYPE_CRYSTAL_PIECE6 = "Crystal Piece6";
	public const string TYPE_CRYSTAL_PIECE7 = "Crystal Piece7";
	public const string TYPE_CRYSTAL_PIECE8 = "Crystal Piece8";
	public const string TYPE_CRYSTAL_MIST = "Crystal Mist";
	public const string TYPE_AIR_PUFF = "Air Puff";
	public const string TYPE_DEFENSE_SHATTER = "Defense Shatter";
	public const string TYPE_EXPLOSION = "Explosion";
	public const string TYPE_SMOKE = "Smoke";
	public const string TYPE_FORMING_THUNDER1 = "Forming Thunder1";
	public const string TYPE_FORMING_THUNDER2 = "Forming Thunder2";
	public const string TYPE_THUNDER_IMPACT = "Thunder Impact";
	public const string TYPE_THUNDER_PARTICLE1 = "Thunder Particle1";
	public const string TYPE_THUNDER_PARTICLE2 = "Thunder Particle2";
	public const string TYPE_THUNDER_PARTICLE3 = "Thunder Particle3";
	public const string TYPE_THUNDER_PARTICLE4 = "Thunder Particle4";
	public const string TYPE_SONIC_BURST = "Sonic Burst";
	public const string TYPE_DUST = "Dust";
	public const string TYPE_SKULL_PILLAR_PIECE1 = "Skull Pillar Piece1";
	public const string TYPE_SKULL_PILLAR_PIECE2 = "Skull Pillar Piece2";
	public const string TYPE_SKULL_PILLAR_PIECE3 = "Skull Pillar Piece3";
	public const string TYPE_SKULL_PILLAR_PIECE4 = "Skull Pillar Piece4";
	public const string TYPE_WHITESPARK1 = "Whitespark1";
	public const string TYPE_WHITESPARK2 = "Whitespark2";
	public const string TYPE_WHITESPARK3 = "Whitespark3";
	public const string TYPE_TRANSFORMATION_POOF1 = "Transformation Poof1";
	public const string TYPE_TRANSFORMATION_POOF2 = "Transformation Poof2";
	public const string TYPE_TRANSFORMATION_POOF3 = "Transformation Poof3";
	public const string TYPE_TRANSFORMATION_POOF4 = "Transformation Poof4";
	public const string TYPE_TRANSFORMATION_POOF5 = "Transformation Poof5";
	public const string TYPE_TRANSFORMATION_GLOW_JALRANO = "Transformation Glow Jalrano";
	public const string TYPE_TRANSFORMATION_GLOW_CANDELABRA = "Transformation Glow Candelabra";
	public const string TYPE_CIGAR_PUFF = "Cigar Puff";
	public const string TYPE_SPARKLE = "Sparkle";
	public const string TYPE_POPPED_RED_BALLOON_PIECE = "Popped Red Balloon Piece";
	public const string TYPE_POPPED_RED_BALLOON_PIECE2 = "Popped Red Balloon Piece2";
	public const string TYPE_POPPED_RED_BALLOON_PIECE3 = "Popped Red Balloon Piece3";
	public const string TYPE_FIST_WAVE = "Fist Wave";
	public const string TYPE_FLIP_ATTACK_WAVE = "Flip Attack Wave";
	public const string TYPE_POPPED_SENSEI_PIECE = "Popped Sensei Piece";
	public const string TYPE_POPPED_SENSEI_PIECE2 = "Popped Sensei Piece2";
	public const string TYPE_POPPED_SENSEI_PIECE3 = "Popped Sensei Piece3";
	public const string TYPE_SENSEI_HAT = "Sensei Hat";
	public const string TYPE_BLOOD_SPLASH1 = "Blood Splash1";
	public const string TYPE_BLOOD_SPLASH2 = "Blood Splash2";
	public const string TYPE_BLOOD_SPLASH3 = "Blood Splash3";
	public const string TYPE_BLOOD_SPLASH_DROP1 = "Blood Splash Drop1";
	public const string TYPE_BLOOD_SPLASH_DROP2 = "Blood Splash Drop2";
	public const string TYPE_BLOOD_SPLASH_DROP3 = "Blood Splash Drop3";
	public const string TYPE_BLOOD_SPLASH_DROP4 = "Blood Splash Drop4";
	public const string TYPE_BLOOD_SPLASH_DROP5 = "Blood Splash Drop5";
	public const string TYPE_CANDELABRA_FIRE = "Candelabra Fire";
	public const string TYPE_SLIMEBALL_SPLAT = "Slimeball Splat";
	public const string TYPE_SLIMEBALL_PIECE1 = "Slimeball Piece1";
	public const string TYPE_SLIMEBALL_PIECE2 = "Slimeball Piece2";
	public const string TYPE_SMOG_PUFF = "Smog Puff";
	public const string TYPE_SNOWMAN_PIECE1 = "Snowman Piece1";
	public const string TYPE_SNOWMAN_PIECE2 = "Snowman Piece2";
	public const string TYPE_SNOWMAN_PIECE3 = "Snowman Piece3";
	public const string TYPE_SNOWMAN_PIECE4 = "Snowman Piece4";
	public const string TYPE_SNOWMAN_PIECE5 = "Snowman Piece5";
	public const string TYPE_SNOWBALL_PIECE1 = "Snowball Piece1";
	public const string TYPE_SNOWBALL_PIECE2 = "Snowball Piece2";
	public const string TYPE_SNOWBALL_PIECE3 = "Snowball Piece3";
	public const string TYPE_SNOWBALL_PIECE4 = "Snowball Piece4";
	public const string TYPE_SNOWBALL_PIECE5 = "Snowball Piece5";
	public const string TYPE_ICE_CREATURE_GLOW = "Ice Creature Glow";
	public const string TYPE_ICE_CREATURE_CHUNK1 = "Ice Creature Chunk1";
	public const string TYPE_ICE_CREATURE_CHUNK2 = "Ice Creature Chunk2";
	public const string TYPE_ICE_CREATURE_CHUNK3 = "Ice Creature Chunk3";
	public const string TYPE_ICE_CREATURE_CHUNK4 = "Ice Creature Chunk4";
	public const string TYPE_ICE_CREATURE_CHUNK5 = "Ice Creature Chunk5";
	public const string TYPE_ICE_CREATURE_CHUNK6 = "Ice Creature Chunk6";
	public const string TYPE_ICE_CREATURE_CHUNK7 = "Ice Creature Chunk7";
	public const string TYPE_LASERBOLT_SPLAT = "LaserBolt Splat";
	public const string TYPE_ICE_SPIKE_CHUNK1 = "Ice Spike Chunk1";
	public const string TYPE_ICE_SPIKE_CHUNK2 = "Ice Spike Chunk2";
	public const string TYPE_ICE_SPIKE_CHUNK3 = "Ice Spike Chunk3";
	public const string TYPE_ICE_SPIKE_CHUNK4 = "Ice Spike Chunk4";
	public const string TYPE_ICE_SPIKE_CHUNK5 = "Ice Spike Chunk5";
	public const string TYPE_ICE_SPIKE_CHUNK6 = "Ice Spike Chunk6";
	public const string TYPE_ICE_SPIKE_CHUNK7 = "Ice Spike Chunk7";
	public const string TYPE_ICE_SPIKE_CHUNK8 = "Ice Spike Chunk8";
	public const string TYPE_ICE_SPIKE_CHUNK9 = "Ice Spike Chunk9";
	public const string TYPE_ICE_SPIKE_CHUNK10 = "Ice Spike Chunk10";
	public const string TYPE_BUBBLE1 = "Bubble1";
	public const string TYPE_BUBBLE2 = "Bubble2";
	public const string TYPE_BUBBLE3 = "Bubble3";
	public const string TYPE_IMPACT = "Impact";
	public const string TYPE_SAND = "Sand";
	public const string TYPE_VOMIT1 = "Vomit1";
	public const string TYPE_VOMIT2 = "Vomit2";
	public const string TYPE_VOMIT3 = "Vomit3";
	public const string TYPE_WALL_PARTICLE1 = "Wall Particle1";
	public const string TYPE_WALL_PARTICLE2 = "Wall Particle2";
	public const string TYPE_WALL_PARTICLE3 = "Wall Particle3";
	public const string TYPE_WALL_PARTICLE4 = "Wall Particle4";
	public const string TYPE_WALL_PARTICLE5 = "Wall Particle5";
	public const string TYPE_WALL_PARTICLE6 = "Wall Particle6";
	public const string TYPE_POPPED_DAVE_PIECE = "Popped Dave Piece";
	public const string TYPE_POPPED_DAVE_PIECE2 = "Popped Dave Piece2";
	public const string TYPE_POPPED_DAVE_PIECE3 = "Popped Dave Piece3";
	public const string TYPE_DAVE_HELMET = "Dave Helmet";
	public const string TYPE_GUMBALL = "Gumball";
	public const string TYPE_LIFESAVER = "Lifesaver";
	public const string TYPE_PEPPERMINT = "Peppermint";
	public const string TYPE_EXCLAMATION_POINT = "Exclamation Point";
	public const string TYPE_COLLECTED1 = "Collected1";
	public const string TYPE_COLLECTED2 = "Collected2";
	public const string TYPE_CRUMB1 = "Crumb1";
	public const string TYPE_CRUMB2 = "Crumb2";
	public const string TYPE_CRUMB3 = "Crumb3";
	public const string TYPE_CRUMB4 = "Crumb4";
	public const string TYPE_COOKIE_FLASH = "CookieFlash";
	public const string TYPE_GRASS = "Grass";
	public const string TYPE_SPELL_AURA2 = "SpellAura2";
	public const string TYPE_SPELL_AURA3 = "SpellAura3";
	public const string TYPE_SPELL_AURA4 = "SpellAura4";
	public const string TYPE_SPELL_AURA5 = "SpellAura5";
	public const string TYPE_FIREBALL_AURA1 = "FireballAura1";
	public const string TYPE_FIREBALL_AURA2 = "FireballAura2";
	public const string TYPE_FIREBALL_AURA3 = "FireballAura3";
	public const string TYPE_FIREBALL_AURA4 = "FireballAura4";
	public const string TYPE_FIREBALL_AURA5 = "FireballAura5";
	
	public LevelModel level;
	public string type;
	/// <summary>
	/// Not read in this class.
	/// </summary>
	public float timeToLive = -1;
	public bool forceLeft;
	public bool forceRight;	
	/// <summary>
	/// Counts fixed steps as a float, so it can grow by fractions when a call covers less or more
	/// than one fixed step.
	/// </summary>
	public float frame;
	public ParticleView view;
	/// <summary>
	/// Vertical acceleration added each step. Landing or hitting a ceiling sets it to 0, so gravity
	/// stays off even while landed is still false.
	/// </summary>
	public float ay = -2;
	/// <summary>
	/// Cleared at the end of the first FixedUpdate, after the collision check. This lets
	/// CheckCollisions spot a particle spawned inside a tile.
	/// </summary>
	public bool firstFrame = true;
	public bool checkCollisions;
	public bool landed;
	public bool fadeIn;
	public bool fadeOut;
	public bool fadeOutImmediately;
	public float rotation;
	public bool lockVelocityToChris;
	public float alpha = 1f;
	public float scale = 1f;
	/// <summary>
	/// Compounds on every update: 0.9 gives 0.9 after one call and 0.81 after two. A value of 1
	/// skips the step.
	/// </summary>
	public float multiplyScale = 1f;
	/// <summary>
	/// Added after multiplyScale each update, so scale changes linearly. Nothing stops scale from
	/// going negative.
	/// </summary>
	public float addToScale;
	public Color tint = Color.white;
	public bool inFront;
	public bool behind;
	/// <summary>
	/// Any colour other than white throws off a shocked particle every update.
	/// </summary>
	public Color shockedColor = Color.white;
	public Sprite spriteOverride;
	
	/// <summary>
	/// Distances from position to the four probe points used by CheckCollisions. The left and right
	/// values are horizontal offsets despite their names.
	/// </summary>
	public float belowCollisionY = 0.1f;
	public float topCollisionY = 0.1f;
	public float leftCollisionY = 0.1f;
	public float rightCollisionY = 0.1f;
	
	/**
	 * Constructor	
	 */
	public ParticleModel( string type, LevelModel level, float startX, float startY ) : base( startX, startY )
	{
		this.level = level;
		this.type = type;
	}
	
	/**
	 * Update
	 */
	public void FixedUpdate()
	{
		// Scales the step to fixed-update units. For example, a 1/30 s delta with a 1/60 s fixed
		// step gives 2, so gravity and frame both advance double.
		float framesToUpdate = Time.deltaTime / Time.fixedDeltaTime;
		this.frame += framesToUpdate;
		
		// Gravity applies only while velocity.y is above -14. This caps the fall, but the last
		// step can pass the cap: -13 + (-2 × 1) gives -15.
		if (!landed && this.velocity.y > -14)
			this.velocity.y += ay * framesToUpdate;
		
		// Overrides the velocity just computed, gravity included, so a locked particle moves
		// exactly with level.chris.
		if (lockVelocityToChris)
			this.velocity = level.chris.apparentVelocity;
		
		this.FixedUpdateMovement();
		
		// Collisions are tested after the move, against the new position.
		if (!landed && checkCollisions)
			CheckCollisions();
		
		firstFrame = false;
		
		if (multiplyScale != 1)
			scale *= multiplyScale;
		if (addToScale != 0)
			scale += addToScale;
		
		if (shockedColor != Color.white)
			Util.ThrowOffShockedParticle(position, level, shockedColor, velocity);
	}
	
	/// <summary>
	/// Probes the tiles at four points around position. It zeroes the velocity components heading
	/// into a hit, and snaps the particle onto the floor when it falls onto one.
	/// </summary>
	private void CheckCollisions()
	{
		// At zero vertical speed both flags are true, so one-way surfaces count from either side.
		bool fromAbove = velocity.y <= 0;
		bool fromBelow = velocity.y >= 0;

		bool below = level.tiles.getObstacle(position.x, position.y - belowCollisionY, fromAbove, true, fromBelow);
		bool above = level.tiles.getObstacle(position.x, position.y + topCollisionY, fromAbove, true, fromBelow);
		bool left  = level.tiles.getObstacle(position.x - leftCollisionY, position.y, fromAbove, true, fromBelow);
		bool right = level.tiles.getObstacle(position.x + rightCollisionY, position.y, fromAbove, true, fromBelow);
		
		
		// A particle overlapping any tile on its first update freezes where it spawned and is
		// marked landed, without snapping.
		if (firstFrame && (below || above || left || right))
		{
			velocity.x = 0;
			velocity.y = 0;
			ay = 0;
			landed = true;
			
			return;
		}
		
		// Horizontal speed is stopped only when moving toward the blocked side, so a particle can
		// still drift away from a wall.
		if (left && velocity.x < 0) velocity.x = 0;
		if (right && velocity.x > 0) velocity.x = 0;
		
		if (below && velocity.y < 0)
		{
			// Steps upward 0.5 at a time while the foot probe is inside a tile. It only climbs
			// while newTopY is at or below 0, and above 0 the loop does not run.
			float newTopY = this.position.y;
			while (level.tiles.getObstacle(position.x, newTopY - belowCollisionY, false, true, true) && newTopY <= 0)
				newTopY += 0.5f;
						
			// Full tiles are 1 unit high. A short platform under the foot probe uses the level's
			// shortPlatformHeight instead.
			float platformHeight = 1;
			if (level.tiles.getShortPlatform(this.position.x, newTopY - belowCollisionY))
				platformHeight = level.tiles.shortPlatformHeight;
			
			// Snaps to the tile edge: with newTopY -3.3 and belowCollisionY 0.1, Ceil(-3.4) is -3,
			// and minus 1 plus 0.2 gives -3.8.
			this.position.y = (int)( Mathf.Ceil(newTopY - belowCollisionY) ) - platformHeight + 0.2f;
			velocity.x = 0;
			velocity.y = 0;
			ay = 0;
			this.landed = true;		
		}
		
		// Triggers only when rising or almost still, not when falling. It stops motion and gravity
		// but leaves landed false, so checks continue on later updates.
		if (above && velocity.y >= -0.01f && velocity.y != 0)
		{
			velocity.x = 0;
			velocity.y = 0;
			ay = 0;
		}
	}
	
	/**
	 * get view
	 */
	public ParticleView GetView()
	{
		if (view == null)
			view = new ParticleView( this, position.x, position.y );
		
		return view;
	}
}
