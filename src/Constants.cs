/// <summary>
/// Gathers the game's tuning numbers as compile-time constants under comment headings for world and
/// camera, environment collisions and shakes, player energy and speed, powerups, tilt, and other
/// values. The class is abstract and holds only constants, so it is never instantiated and its
/// values are read directly as Constants.Name. Because const values are copied into the code that
/// uses them, changing one means rebuilding every assembly that refers to it.
/// </summary>
public abstract class Constants
{
    //*** World
    public const float MaxJumpDistnace = 5f;
    /// <summary>
    /// The jump distance range is 2 to 5. Keep the names' existing spelling, because every
    /// reference must match it exactly.
    /// </summary>
    public const float MinJumpDistnace = 2f;
    public const float JumpHeight = 1f;
    
    public const float SwitchTime = 0.45f;
    public const float DuckTime = 0.8f;
    public const float LandTime = 0.25f;
    public const float JumpTime = 0.6f;
		public const float BigJumpTime = 1.4f;

    public const float CameraOffsetZ = -7.75f;
    public const float CameraOffsetY = 4.5f;
    public const float CameraDuckAmount = 0.25f;
    public const float CameraLookDown = 6f;
    public const float JumpFactor = 0.5f;
    public const float FieldOfView = 60f;
    /// <summary>
    /// Field of view widens from the default 60 to 72 for the car and 80 for the rocket.
    /// </summary>
    public const float CarFieldOfView = 72f;
    public const float RocketFieldOfView = 80f;
    public const float StartBlendTime = 2f;
    public const float CameraStartForward = 20f;
    
    public const float McTrollStartBlendTime = 0.25f;
    public const float McTrollEndBlendTime = 0.25f;
    
    public const float TrollCopterStartBlendTime = 0.25f;
    public const float TrollCopterEndBlendTime = 0.25f;

    //*** Environment ***
    public const float DefaultCollisionRadius = 0.8f;
    /// <summary>
    /// The player's collision radius of 1.1 is larger than the default of 0.8, and its ram radius
    /// of 1.7 is larger again.
    /// </summary>
    public const float PlayerCollisionRadius = 1.1f;
    public const float CrocoCollisionRadius = 0.1f;
    public const float PlayerRamRadius = 1.7f;

    public const float PlayerMagnetCollisionRadius = 10f;
    
    public const float TrainHootDistance = 50f;

    public const float RamJumpTime = 0.4f;
    public const float RamCameraFactor = 0.5f;
		public const float RamJumpFactor = 0.5f;
		public const float RamShakeTime = 0.12f;
    public const float RamShakeHorizontal = 1f;
    public const float RamShakeVertical = 0.1f;

    public const float DamageShakeTime = 0.2f;
    public const float DamageShakeHorizontal = 0.16f;
    public const float DamageShakeVertical = 0.04f;

    public const float InvincibleOnHit = 2f;
    /// <summary>
    /// After a hit, invincibility lasts 2 while vulnerability lasts 10, so the second window is
    /// five times longer.
    /// </summary>
    public const float VunerableOnHit = 10f;

    //*** Player
    public const float PlayerStartEnergy = 150f;
    public const float EnergyRechargeRate = 0.5f;
    /// <summary>
    /// The drain rate of 0.75 is higher than the recharge rate of 0.5, so energy falls faster than
    /// it refills.
    /// </summary>
    public const float EnergyDrainRate = 0.75f;

    public const float PlayerBaseSpeed = 2f;
    public const float PlayerSpeedStartFactor = 150f;
    public const float PlayerSpeedL = 40f;
    public const float PlayerSpeedLx = 0.003f;
    public const float PlayerSpeedCx = 3f;

    public const float PlayerStandardSpeedMax = 55f;
    public const float PlayerSurfSpeedMax = 40f;
    public const float PlayerSurfUpgradedMax = 30f;

    public const float PlayerInitSlowdownFactor = 1.0f;
    public const float PlayerSlowRate = 0.5f;

    // powerup related constants
    public const float CarActiveTime = 24f;
    public const float CarSpeedMultiplier = 3f;
    public const float CopterBaseActiveTime = 9f;
    public const float CopterSpeedMultiplier = 3f;
    public const float StartRocketActiveTime = 7f;
    public const float StartRocketSpeedMultiplier = 5f;
    public const float PowerupExtraInvicibilityTime = 3f;
    public const float FudgeFactor = 0.5f;

    /// <summary>
    /// These integer literals convert implicitly to float. They double the standard rocket's active
    /// time, from 7 to 14.
    /// </summary>
    public const float SuperStartRocketActiveTime = 14;
    public const float SuperStartRocketSpeedMultiplier = 8;

    public const float MiniRocketActiveTime = 6;
    public const float MiniRocketSpeedMultiplier = 2;
    
    public const float StartSpeed = 25f;
    public const float Acceleration = 5f;

    public const float TiltHysteresis = 0.12f;
    public const float TiltThreshold = 0.09f;
    public const float TiltFactor = 3f;
    public const float TiltMax = 1.25f;
    public const float TiltSparksMin = 0.2f;
    public const float TiltSpeed = 9f;
    public const float TiltDegrees = -35f;

    // other
    public const float VictoryPoseTime = 10f;

    public const float EnemySpawnObstructionDistance = 100f; // Used to check for pieces and NPCs when spawning enemies. Only considers z direction.

		/// <summary>
		/// Both default volumes fall between 0 and 1.
		/// </summary>
		public const float DefaultMusicVolume = 0.5f;
		public const float DefaultSfxVolume = 0.8f;
}
