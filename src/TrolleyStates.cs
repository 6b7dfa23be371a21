/*
 * Implements the trolley, car, trollcopter and surfing movement states under four bases, which set
 * cart visibility and the jump and duck animations. Each constructor sets the input flags, the
 * animation, endTime and speedMod, and some also assign the shared Speed. OnStateStart picks
 * nextState and starts sounds, particles, camera blends and invulnerability. Most Update overrides
 * ease Speed toward the computed target, run the base movement and drain energy, while the stopped
 * states regenerate it. The chains are: speed-up to idle, slow-down to stopped, rocket to trolley
 * idle, drive start to drive idle to drive end to trolley idle, and launch to fly to land to
 * trolley idle.
 */
using UnityEngine;
using EvneDor.MiderelTrollRace;

//**TROLLEY STATES - These are the various states that the trolley can be in during the challenger or trolley section.**

public class DoNothingState : TrolleyState
{
    // idle on top of minecart
    public DoNothingState()
    {
        // Turns off every input and sets neither an animation nor a speed, so the inherited Update
        // moves the player at whatever Speed is already set.
        trolleyVisible = true;
        canLean = false;
        canJump = false;
        canSwitch = false;
        canUsePowerup = false;
        canSlam = false;
    }
}

public class DefaultTrolleyState : TrolleyState
{
    public DefaultTrolleyState()
    {
        // Trolley-mode defaults: the cart is shown, there is no timer, and the on-cart jump and
        // duck animations are used; subclasses fill in the rest.
        trolleyVisible = true;
        endTime = 0;
        jumpAnim = CharAnim.jump;
        bigJumpAnim = CharAnim.bigjump;
        duckAnim = CharAnim.duck;
    }
}

public class TrolleySpeedUp : DefaultTrolleyState
{
    // boost to full speed with init animation
    public TrolleySpeedUp()
    {
        stateAnimation = CharAnim.idle;
        loopingAnim = true;
        // Assigned in the constructor, so Speed drops to StartSpeed as soon as this state is
        // created, before OnStateStart runs.
        TrolleyState.Speed = Constants.StartSpeed;

        canLean = true;
        canJump = true;
        canSwitch = true;
        canUsePowerup = true;
        canSlam = true;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        // TrolleyIdle's constructor leaves Speed alone, so creating it here does not disturb the
        // ramp.
        nextState = new TrolleyIdle();
        SingletonMonoBehaviour<PlayerController>.Instance.SetParticles(true);
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        // Hands over to TrolleyIdle once the eased speed reaches the standard maximum; the base
        // Update below still runs on this object and moves the player for this frame at the new
        // Speed.
        if (TrolleyState.Speed >= Constants.PlayerStandardSpeedMax)
        {
            OnStateEnd();
        }
        float distance = base.Update(elapsedTime, invincible);
        SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }
}

public class TrolleyIdle : DefaultTrolleyState
{
    // when freewheeling
    public TrolleyIdle()
    {
        endTime = 0;
        stateAnimation = CharAnim.idle;
        loopingAnim = true;
        canLean = true;
        canJump = true;
        canSwitch = true;
        canUsePowerup = true;
        canSlam = true;
        speedIncrement = 1.0f;
    }
    public override void OnStateStart()
    {
        base.OnStateStart();
        // Names a fresh idle state as its own successor; with no timer and a looping animation,
        // nothing in this class ends it, so it stays current until other code replaces it.
        nextState = new TrolleyIdle();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        // The target is recomputed from distance every frame, so the cruising speed keeps creeping
        // up the log curve until it hits the cap.
        TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
        SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }
}

public class TrolleySlowDown : DefaultTrolleyState
{
    public TrolleySlowDown()
    {
        endTime = 0;
        stateAnimation = CharAnim.slowdown;
        loopingAnim = true;
        canLean = false;
        canJump = false;
        canSwitch = false;
        canUsePowerup = false;
        canSlam = false;
        // Starts the multiplicative decay factor at PlayerInitSlowdownFactor; Update lowers it
        // further on every frame.
        speedIncrement = Constants.PlayerInitSlowdownFactor;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        // Built through NextKeepingSpeed because TrolleyStopped's constructor sets Speed to 0,
        // which would halt the cart the moment this state starts.
        nextState = NextKeepingSpeed<TrolleyStopped>();
        SingletonMonoBehaviour<PlayerController>.Instance.SetParticles(false);
    }

    public override float Update(float elapsedTime, bool invincible)
    {
		// The factor falls by PlayerSlowRate per second and multiplies Speed on every frame, so
		// the decay compounds. With a factor of 0.9, a rate of 1 and a 0.1 s step, the factor
		// becomes 0.8 and a speed of 20 drops to 16.
		speedIncrement -= elapsedTime * Constants.PlayerSlowRate;
		TrolleyState.Speed = TrolleyState.Speed * speedIncrement;
        // Once the factor reaches 0 or below, Speed becomes 0 or negative and the state ends.
        // TrolleyStopped's OnStateStart then builds another TrolleyStopped, whose constructor sets
        // Speed to exactly 0 before the base Update below moves the player.
        if (TrolleyState.Speed <= 0)
        {
            OnStateEnd();
        }
		return base.Update(elapsedTime, invincible);
    }
}

public class TrolleyStopped : DefaultTrolleyState
{
    public TrolleyStopped()
    {
        endTime = 0;
        stateAnimation = CharAnim.resting;
        loopingAnim = true;
        // Because Speed is set here, any construction of this state halts the cart, which is why
        // TrolleySlowDown builds it through NextKeepingSpeed.
        TrolleyState.Speed = 0;
        canLean = false;
        canJump = false;
        canUsePowerup = false;
        canSwitch = false;
        canSlam = false;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        // Shuts off both the car and copter sounds and particles, so a stop leaves no power-up
        // effect running, and grants one second of invulnerability.
        SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.mctrollt1);
        SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.trollcopter);
        SingletonMonoBehaviour<PlayerController>.Instance.SetCarParticles(false);
        SingletonMonoBehaviour<PlayerController>.Instance.SetCopterParticles(false);
        SingletonMonoBehaviour<PlayerController>.Instance.GiveInvulnerability(1.0f);
		// Keeps the camera's current offset and restores the default field of view.
		SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(SingletonMonoBehaviour<GameCam>.Instance._currentOffset, Constants.FieldOfView);
        nextState = new TrolleyStopped();
        SingletonMonoBehaviour<PlayerController>.Instance.HandleStop();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        float distance = base.Update(elapsedTime, invincible);
        // Regenerates energy rather than draining it while stopped.
        SingletonMonoBehaviour<PlayerController>.Instance.RegenEnergy(elapsedTime);
        return distance;
    }
}

public class TrolleyFullRested : DefaultTrolleyState
{
    public TrolleyFullRested()
    {
        endTime = 0;
        stateAnimation = CharAnim.rested;
        // This state has a one-shot animation, but endWithAnim is off and there is no timer, so
        // the base Update never ends it and it persists after the animation finishes.
        loopingAnim = false;
        TrolleyState.Speed = 0;
        canLean = false;
        canJump = false;
        canUsePowerup = false;
        canSwitch = false;
        canSlam = false;
        endWithAnim = false;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        // Names a fresh copy of itself as successor, like the other resting states.
        nextState = new TrolleyFullRested();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        float distance = base.Update(elapsedTime, invincible);
        SingletonMonoBehaviour<PlayerController>.Instance.RegenEnergy(elapsedTime);
        return distance;
    }
}


public class TrolleyRocket : DefaultTrolleyState
{
    // piggy back rocket
    public TrolleyRocket()
    {
        // The rocket lasts StartRocketActiveTime, after which the base timer check hands over to
        // TrolleyIdle; because the animation loops, the timer is the only built-in way out.
        endTime = Constants.StartRocketActiveTime;
        stateAnimation = CharAnim.idle;
        loopingAnim = true;

        canLean = true;
        canJump = true;
        canSwitch = true;
        canUsePowerup = false;
        canSlam = true;
        // Multiplies the eased Speed inside the base Update, so the rocket moves faster without
        // changing the shared Speed itself.
        speedMod = Constants.StartRocketSpeedMultiplier;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        nextState = new TrolleyIdle();
        SingletonMonoBehaviour<PlayerController>.Instance.GiveInvulnerability(10f);
        SingletonMonoBehaviour<PlayerController>.Instance.SetVisiblePowerupAnim(PlayerController.Inventory.StartRocket, true);
		// Switches to the rocket field of view at the standard offset; OnStateEnd blends back to
		// Constants.FieldOfView.
		SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.RocketFieldOfView);
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.rocket, true);
		SingletonMonoBehaviour<PlayerController>.Instance.ResetTilt();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
		TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }

    public override void OnStateEnd()
    {
        // The base call starts TrolleyIdle first, and only then are the rocket's camera, animation
        // and sound undone. TrolleyIdle.OnStateStart touches none of these, so the cleanup is not
        // overwritten.
        base.OnStateEnd();
		SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.FieldOfView);
        SingletonMonoBehaviour<PlayerController>.Instance.SetVisiblePowerupAnim(PlayerController.Inventory.StartRocket, false);
        SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.rocket);
    }
}

public class TrolleySuperRocket : DefaultTrolleyState
{
    // piggy back super rocket
    public TrolleySuperRocket()
    {
        // Follows the same timer-only lifecycle as TrolleyRocket, using the super-rocket
        // constants.
        endTime = Constants.SuperStartRocketActiveTime;
        stateAnimation = CharAnim.idle;
        loopingAnim = true;

        canLean = true;
        canJump = true;
        canSwitch = true;
        canUsePowerup = false;
        canSlam = true;
        speedMod = Constants.SuperStartRocketSpeedMultiplier;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        nextState = new TrolleyIdle();
        SingletonMonoBehaviour<PlayerController>.Instance.GiveInvulnerability(17f);
		SingletonMonoBehaviour<PlayerController>.Instance.SetVisiblePowerupAnim(PlayerController.Inventory.SuperStartRocket, true);
		SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.RocketFieldOfView);
        // This flag on PlayerController is true for the super rocket's lifetime and is cleared
        // again in OnStateEnd.
        SingletonMonoBehaviour<PlayerController>.Instance.m_superRocketActive = true;
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.rocket, true);
		SingletonMonoBehaviour<PlayerController>.Instance.ResetTilt();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
		TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }

    public override void OnStateEnd()
    {
        base.OnStateEnd();
		SingletonMonoBehaviour<PlayerController>.Instance.SetVisiblePowerupAnim(PlayerController.Inventory.SuperStartRocket, false);
        SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.FieldOfView);
        SingletonMonoBehaviour<PlayerController>.Instance.m_superRocketActive = false;
        SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.rocket);
    }
}

public class TrolleyMiniRocket : DefaultTrolleyState
{
    public TrolleyMiniRocket()
    {
        // Follows the same pattern with the mini-rocket constants and ends in TrolleyIdle when
        // MiniRocketActiveTime runs out.
        endTime = Constants.MiniRocketActiveTime;
        stateAnimation = CharAnim.idle;
        loopingAnim = true;

        canLean = true;
        canJump = true;
        canSwitch = true;
        canUsePowerup = false;
        canSlam = true;
        speedMod = Constants.MiniRocketSpeedMultiplier;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        nextState = new TrolleyIdle();
        SingletonMonoBehaviour<PlayerController>.Instance.GiveInvulnerability(9f);
        SingletonMonoBehaviour<PlayerController>.Instance.SetVisiblePowerupAnim(PlayerController.Inventory.MiniRocket, true);
		SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.RocketFieldOfView);
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.rocket, true);
		SingletonMonoBehaviour<PlayerController>.Instance.ResetTilt();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
		TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }

    public override void OnStateEnd()
    {
        base.OnStateEnd();
        SingletonMonoBehaviour<PlayerController>.Instance.SetVisiblePowerupAnim(PlayerController.Inventory.MiniRocket, false);
		SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.FieldOfView);
        SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.rocket);
    }
}

public class DrivingState : TrolleyState
{
    public DrivingState()
    {
        // Car mode hides the cart and uses no jump or duck animations; endTime 0 leaves ending to
        // each subclass's animation or timer.
        trolleyVisible = false;
        endTime = 0;
        jumpAnim = CharAnim.none;
        bigJumpAnim = CharAnim.none;
        duckAnim = CharAnim.none;
    }
}

public class DrivingStart : DrivingState
{
    public DrivingStart()
    {
        stateAnimation = CharAnim.drivestart;
        // A one-shot start animation with no timer, so the base Update moves on to DrivingIdle as
        // soon as drivestart stops playing.
        loopingAnim = false;
        canLean = false;
        canJump = true;
        canUsePowerup = false;
        canSwitch = true;
        canSlam = false;
        speedMod = Constants.CarSpeedMultiplier;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        nextState = new DrivingIdle();
        SingletonMonoBehaviour<PlayerController>.Instance.GiveInvulnerability(27f);
        // Turns on the car particles and the looping car sound; DrivingEnd and TrolleyStopped are
        // the states that turn them off.
        SingletonMonoBehaviour<PlayerController>.Instance.SetCarParticles(true);
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.mctrollt1, true);
		SingletonMonoBehaviour<PlayerController>.Instance.ResetTilt();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }
}

public class DrivingIdle : DrivingState
{
    public DrivingIdle()
    {
        stateAnimation = CharAnim.drive;
        loopingAnim = true;
        canLean = false;
        canJump = true;
        canUsePowerup = false;
        canSwitch = true;
        canSlam = false;
        speedMod = Constants.CarSpeedMultiplier;
        // The drive lasts CarActiveTime from when this state becomes current, because currentTime
        // starts at 0 and grows only in this instance's Update.
        endTime = Constants.CarActiveTime;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        nextState = new DrivingEnd();
		// Uses the car field of view while driving; DrivingEnd restores the default.
		SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.CarFieldOfView);
    }

	public override float Update(float elapsedTime, bool invincible)
	{
		TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
		float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
		return distance;
	}
}

public class DrivingEnd : DrivingState
{
    public DrivingEnd()
    {
        stateAnimation = CharAnim.driveend;
        loopingAnim = false;
        canLean = true;
        canJump = false;
        canSwitch = false;
        canUsePowerup = false;
        canSlam = false;
		// Restores normal speed scaling for the closing animation, whose end hands over to
		// TrolleyIdle.
		speedMod = 1;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
		// Cuts short any jump still running from the car phase before the cart returns.
		SingletonMonoBehaviour<PlayerController>.Instance.EndJumpNow();
        nextState = new TrolleyIdle();
        SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.FieldOfView);
        SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.mctrollt1);
        SingletonMonoBehaviour<PlayerController>.Instance.SetCarParticles(false);
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);

        return distance;
    }
}

public class FlyingState : TrolleyState
{
    public FlyingState()
    {
        trolleyVisible = false;
        jumpAnim = CharAnim.none;
        bigJumpAnim = CharAnim.none;
        duckAnim = CharAnim.none;
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        float distance = base.Update(elapsedTime, invincible);

        // Per-instance bob phases grow with time, at 2 per second vertically and 0.5 per second
        // horizontally; each new flying state starts them again from 0.
        verticalBob += elapsedTime * 2f;
        horizontalBob += elapsedTime * 0.5f;
        return distance;
    }
}

public class FlyingStart : FlyingState
{
    // start of trollcopter powerup
    public FlyingStart()
    {
        stateAnimation = CharAnim.launch;
        // A one-shot launch animation with no timer, so the state ends when launch finishes and
        // FlyingIdle takes over.
        loopingAnim = false;
        canLean = false;
        canJump = false;
        canUsePowerup = false;
        canSwitch = true;
        canSlam = false;
        speedMod = Constants.CopterSpeedMultiplier;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        nextState = new FlyingIdle();
        // Flight time is CopterBaseActiveTime scaled by the upgrade's Value, or the base time when
        // there is no upgrade; a base of 10 with a Value of 1.5 gives 15.
        float flyingTime = Constants.CopterBaseActiveTime;
        EvneDor.MiderelTrollRace.StoreItems.TrollCopterUpgrade trollCopterUpgrade =  SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<EvneDor.MiderelTrollRace.StoreItems.TrollCopterUpgrade>();
		if(trollCopterUpgrade != null)
		{
			flyingTime = Constants.CopterBaseActiveTime * ((float)trollCopterUpgrade.Value);
		}

		// The shield is granted at launch for the flight time plus PowerupExtraInvicibilityTime,
		// with the flight time computed the same way FlyingIdle computes its endTime.
		SingletonMonoBehaviour<PlayerController>.Instance.GiveInvulnerability(flyingTime + Constants.PowerupExtraInvicibilityTime);
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.trollcopter, true);
        SingletonMonoBehaviour<PlayerController>.Instance.SetCopterParticles(true);
		SingletonMonoBehaviour<PlayerController>.Instance.ResetTilt();
   }

    public override float Update(float elapsedTime, bool invincible)
	{
		TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }
}

public class FlyingIdle : FlyingState
{
    // trollcopter main animation
    public FlyingIdle()
    {
        stateAnimation = CharAnim.fly;
        loopingAnim = true;
        canLean = false;
        canJump = false;
        canSwitch = true;
        canSlam = false;
        canUsePowerup = false;
        speedMod = Constants.CopterSpeedMultiplier;
		// The upgrade lookup runs in the constructor, which FlyingStart.OnStateStart calls when it
		// builds nextState.
		float flyingTime = Constants.CopterBaseActiveTime;
		EvneDor.MiderelTrollRace.StoreItems.TrollCopterUpgrade trollCopterUpgrade =  SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<EvneDor.MiderelTrollRace.StoreItems.TrollCopterUpgrade>();
		if(trollCopterUpgrade != null)
		{
			flyingTime = Constants.CopterBaseActiveTime * ((float)trollCopterUpgrade.Value);
		}
        endTime = flyingTime;
        
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        // Restarts the copter loop by cutting the cue started in FlyingStart before playing it
        // again.
        SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.trollcopter);
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.trollcopter, true);
        nextState = new FlyingEnd();
        SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), 72f);
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }
}

public class FlyingEnd : FlyingState
{
    // end of trollcopter powerup
    public FlyingEnd()
    {
        stateAnimation = CharAnim.land;
        loopingAnim = false;
        canLean = true;
        canJump = false;
        canSlam = false;
        canSwitch = false;
        canUsePowerup = false;
        // Restores normal speed scaling for the landing animation; the state ends when land stops
        // playing and leads to TrolleyIdle.
        speedMod = 1;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        SingletonMonoBehaviour<PlayerController>.Instance.EndJumpNow();
        nextState = new TrolleyIdle();
        SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new UnityEngine.Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.FieldOfView);
        // Cuts the copter sound and particles that FlyingStart turned on.
        SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.trollcopter);
        SingletonMonoBehaviour<PlayerController>.Instance.SetCopterParticles(false);
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        float distance = base.Update(elapsedTime, invincible);
		SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }
}

public class SurfingState : TrolleyState
{
    public SurfingState()
    {
        trolleyVisible = false;
        jumpAnim = CharAnim.sjump;
		bigJumpAnim = CharAnim.sbigjump;
		duckAnim = CharAnim.sduck;
	}

    public override float Update(float elapsedTime, bool invincible)
    {
        float distance = base.Update(elapsedTime, invincible);

        // Surfing bobs only vertically, at the same rate as flying.
        verticalBob += elapsedTime * 2;
        return distance;
    }
}

public class SurfingIdle : SurfingState
{
    // longer summer version of main trolley state animation
    public SurfingIdle()
    {
        stateAnimation = CharAnim.surf;
        loopingAnim = true;
        canLean = true;
        canJump = true;
        canUsePowerup = false;
        canSwitch = true;
        canSlam = true;
        speedMod = 1f;

		// When an upgrade exists, sets Speed to the surf maximum for its level; with no upgrade,
		// Speed is left as it was.
		EvneDor.MiderelTrollRace.StoreItems.SurfboardUpgrade surfboardUpgrade = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<EvneDor.MiderelTrollRace.StoreItems.SurfboardUpgrade>();
		if(surfboardUpgrade != null)
		{
			if(surfboardUpgrade.Level < 1)
			{
				Speed = Constants.PlayerSurfSpeedMax;
			}
			else
			{
				Speed = Constants.PlayerSurfUpgradedMax;
			}
		}
	}

    public override void OnStateStart()
    {
        base.OnStateStart();
        // Names itself as successor, built through NextKeepingSpeed so that the constructor's jump
        // to the surf maximum is undone and Speed carries over.
        nextState = NextKeepingSpeed<SurfingIdle>();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        // Eases Speed toward the non-summer target on every frame, the same way TrolleyIdle does.
        TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);

        float distance = base.Update(elapsedTime, invincible);
        SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }

    

}

public class SurfingSlowDown : SurfingState
{
    public SurfingSlowDown()
    {
        endTime = 0;
        stateAnimation  = CharAnim.surf;
        loopingAnim     = true;

		// Sets Speed to the surf maximum for the upgrade level when the state is constructed,
		// before the decay starts; with no upgrade, Speed is left alone.
		EvneDor.MiderelTrollRace.StoreItems.SurfboardUpgrade surfboardUpgrade = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<EvneDor.MiderelTrollRace.StoreItems.SurfboardUpgrade>();
		if(surfboardUpgrade != null)
		{
			if(surfboardUpgrade.Level < 1)
			{
				TrolleyState.Speed = Constants.PlayerSurfSpeedMax;
			}
			else
			{
				TrolleyState.Speed = Constants.PlayerSurfUpgradedMax;
			}
		}

		canLean = false;
        canJump = false;
        canSwitch = false;
        canUsePowerup = false;
        canSlam = false;

		speedIncrement = Constants.PlayerInitSlowdownFactor;
    }
    public override void OnStateStart()
    {
        base.OnStateStart();
        // Building it with the speed kept stops SurfingStopped's constructor from zeroing Speed
        // before the decay has run.
        nextState = NextKeepingSpeed<SurfingStopped>();

        SingletonMonoBehaviour<PlayerController>.Instance.SetParticles(false);
    }

    public override float Update(float elapsedTime, bool invincible)
    {
		speedIncrement -= elapsedTime * Constants.PlayerSlowRate;
		TrolleyState.Speed = TrolleyState.Speed * speedIncrement;

        // Decays with the same compounding factor as TrolleySlowDown. Ending starts
        // SurfingStopped, whose OnStateStart builds another SurfingStopped and so sets Speed to 0.
        if(TrolleyState.Speed <= 0)
        {
            OnStateEnd();
        }

        return base.Update(elapsedTime, invincible);
    }
}

public class SurfingStopped : SurfingState
{
    public SurfingStopped()
    {
        endTime = 0;
        stateAnimation  = CharAnim.surf;
        loopingAnim     = true;

        // Any construction sets the shared Speed to 0, including the copy of itself built in
        // OnStateStart.
        Speed = 0;

        canLean = false;
        canJump = false;
        canSwitch = false;
        canUsePowerup = false;
        canSlam = false;
    }
    public override void OnStateStart()
    {
        base.OnStateStart();
        nextState = new SurfingStopped();
        // Notifies the PlayerController of the stop, as TrolleyStopped does.
        SingletonMonoBehaviour<PlayerController>.Instance.HandleStop();
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        float distance = base.Update(elapsedTime, invincible);
        SingletonMonoBehaviour<PlayerController>.Instance.RegenEnergy(elapsedTime);
        return distance;
    }
}

public class SurfingSpeedUp : SurfingState
{
    public SurfingSpeedUp()
    {
        stateAnimation  = CharAnim.surf;
        loopingAnim     = true;

        // Starts the ramp at a speed of 2 as soon as this state is constructed.
        Speed           = 2;

        canLean         = true;
        canJump         = true;
        canSwitch       = true;
        canUsePowerup   = false;
        canSlam         = true;
    }

    public override void OnStateStart()
    {
        base.OnStateStart();
        // SurfingIdle's constructor would reset Speed to the surf maximum; building it with the
        // speed kept lets the ramp carry on into idle.
        nextState = NextKeepingSpeed<SurfingIdle>();

        SingletonMonoBehaviour<PlayerController>.Instance.SetParticles(true);
    }

    public override float Update(float elapsedTime, bool invincible)
    {
        TrolleyState.Speed = CalculateModifiedTrolleySpeed(CalculateTrolleySpeed(false), TrolleyState.Speed, elapsedTime);
        // Ends the ramp once Speed reaches the standard maximum, the same threshold TrolleySpeedUp
        // uses; the base Update below still moves the player for this frame.
        if (TrolleyState.Speed >= Constants.PlayerStandardSpeedMax)
        {
            OnStateEnd();
        }

        float distance = base.Update(elapsedTime, invincible);
        SingletonMonoBehaviour<PlayerController>.Instance.DrainEnergy(elapsedTime);
        return distance;
    }
}
