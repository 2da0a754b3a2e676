/*
 * Drives a machine's body: wraps the animator's bool parameters as properties, checks which clip
 * is playing by comparing it with the machine's slug-prefixed clip names, and routes engine, drill
 * and propeller sounds through the owning machine's audio sources. Prepare loads the animator
 * controller named after the machine's slug. OnTeleportBegin and OnTeleportFinish bracket a
 * teleport: the first resets the machine, and the second ignites it and clears the jammed and
 * teleporting flags.
 */
using UnityEngine;

using BradaLix.UI;
using Tweens;


namespace BradaLix.MachineParts {
  public sealed class Body : MonoBehaviour {
    private static readonly Color32 painColor = new Color32(244, 67, 54, 255);
    private const string jammedState = "Jammed";
    private const string drillingDownState = "Drill-Down";
    private const string flyingState = "Fly";
    private const string trackingState = "Tracking";
    private const string teleportingState = "Teleporting";

    public Machine machine;

    [SerializeField]
    private Animator animator;
    /// <summary>
    /// Set from the first looped engine clip whose name contains "-Engine-Idle". LoopDrillSound
    /// replays it on the engine source, so before it is set that call passes null.
    /// </summary>
    private AudioClip engineIdleAudioClip;

    public bool isJammed {
      get { return this.animator.GetBool(Body.jammedState); }
      set { this.animator.SetBool(Body.jammedState, value); }
    }

    public bool isIdleAlready {
      get { return this.IsClipPlaying("Idle"); }
    }

    public bool isDrillingDown {
      get { return this.animator.GetBool(Body.drillingDownState); }
      set { this.animator.SetBool(Body.drillingDownState, value); }
    }

    public bool isDrillingDownAlready {
      get { return this.IsClipPlaying("Drilling-Down"); }
    }

    public bool isFlying {
      get { return this.animator.GetBool(Body.flyingState); }
      set { this.animator.SetBool(Body.flyingState, value); }
    }

    public bool isFlyingAlready {
      get { return this.IsClipPlaying(Body.flyingState) || this.IsClipPlaying("Fly-Rotate-From") || this.IsClipPlaying("Fly-Rotate-To"); }
    }

    public bool isTracking {
      get { return this.animator.GetBool(Body.trackingState); }
      set { this.animator.SetBool(Body.trackingState, value); }
    }

    public bool isTrackingAlready {
      get { return this.IsClipPlaying(Body.trackingState); }
    }

    public bool isTeleporting {
      get { return this.animator.GetBool(Body.teleportingState); }
      set { this.animator.SetBool(Body.teleportingState, value); }
    }

    /// <summary>
    /// The sign of the x scale gives the facing, and each Flip negates it.
    /// </summary>
    public float orientation {
      get { return this.transform.localScale.x; }
    }

    public void Prepare() {
      this.animator.runtimeAnimatorController = ResourceLoader.Controller("Machines/" + this.machine.slug);
    }

    public void Rotate() {
      this.animator.SetBool("Rotate", true);
    }

    /// <summary>
    /// Mirrors the local x position over a 0.1 second tween, for example 0.5 to -0.5, while the x
    /// scale is negated at once and the y and z scales are forced to 1.
    /// </summary>
    public void Flip() {
      Vector3 to = this.transform.localPosition;
      to.x *= -1f;
      TweenManager.AddTween(
        this.gameObject,
        "flip",
        true,
        false,
        0.1f,
        TweenEasing.Linear,
        Tween.CreateStepTranslate(this.transform, this.transform.localPosition, to),
        null
      );
      this.transform.localScale = new Vector3(-this.transform.localScale.x, 1, 1);
    }

    public void ShowPain(float duration, TweenEasing easing = TweenEasing.Linear) {
      this.AnimateTint(Body.painColor, duration, easing);
    }

    public void OnTeleportBegin() {
      // Level 0 is created, and the loader opened, only when it does not exist yet.
      if (!Environment.equipped.HasLevel(0)) {
        Environment.equipped.CreateLevel(0, 1);
        UserInterface.instance.loader.Open();
      }
      this.machine.Reset();
    }

    public void OnTeleportFinish() {
      // Ignition waits while the interface is waiting, but the flags are cleared either way.
      if (!UserInterface.instance.isWaiting) this.machine.Ignite();
      this.isJammed = false;
      this.isTeleporting = false;
    }

    public void OnRotateFinish() {
      // Clears the flag that Rotate set, so the rotation does not start again, then flips the
      // machine.
      this.animator.SetBool("Rotate", false);
      this.machine.Flip();
    }

    public void LoopEngineSound(AudioClip clip) {
      // Both conditions must hold, so a stopped source still holding the same clip is not
      // restarted.
      if (!this.machine.engineAudioSource.isPlaying && this.machine.engineAudioSource.clip != clip) {
        // IndexOf > 0 requires the marker after the first character, and only the first match is
        // kept.
        if (this.engineIdleAudioClip == null && clip.name.IndexOf("-Engine-Idle") > 0) {
          this.engineIdleAudioClip = clip;
        }
        this.machine.engineAudioSource.PlayLooped(clip);
      }
    }

    public void PlayEngineSound(AudioClip clip) {
      if (this.isJammed) this.machine.muffler.Stop();
      else this.machine.muffler.Play();
      if (this.machine.engineAudioSource.clip != clip) {
        this.machine.engineAudioSource.PlayOnce(clip);
      }
    }

    public void StopDrillSound() {
      this.machine.drillAudioSource.StopAndReset();
    }

    public void LoopDrillSound(AudioClip clip) {
      // Unlike the engine loop, this restarts when the source is stopped or the clip differs.
      if (!this.machine.drillAudioSource.isPlaying || this.machine.drillAudioSource.clip != clip) {
        this.machine.drillAudioSource.PlayLooped(clip);
        this.machine.engineAudioSource.PlayLooped(this.engineIdleAudioClip);
      }
    }

    public void PlayDrillSound(AudioClip clip) {
      if (this.machine.drillAudioSource.clip != clip) {
        // PlayOneShot leaves the source's clip unchanged, so with a tile under the drill the check
        // above passes again on each call.
        if (this.machine.drill.hasTile) this.machine.drillAudioSource.PlayOneShot(clip);
        else this.machine.drillAudioSource.PlayOnce(clip);
      }
    }

    public void LoopFlySound(AudioClip clip) {
      if (!this.machine.propellerAudioSource.isPlaying) {
        this.machine.propellerAudioSource.PlayLooped(clip);
      }
    }

    public void PlayFlySound(AudioClip clip) {
      if (this.isJammed) this.machine.muffler.Stop();
      else this.machine.muffler.Play();
      if (this.machine.propellerAudioSource.clip != clip) {
        this.machine.propellerAudioSource.PlayOnce(clip);
      }
    }

    private bool IsClipPlaying(string name) {
      AnimatorClipInfo[] clipInfos = this.animator.GetCurrentAnimatorClipInfo(0);
      // Only the first clip on layer 0 counts. With slug "x" and name "Idle" it must be named
      // "x-Idle", and no clip info gives false.
      return (clipInfos.Length > 0) ? clipInfos[0].clip.name == this.machine.slug + "-" + name : false;
    }

    /// <summary>
    /// Any colour other than white chains a tween back to white with the same duration, so a pain
    /// flash lasts twice the given duration.
    /// </summary>
    private void AnimateTint(Color to, float duration, TweenEasing easing) {
      SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();
      TweenManager.AddTween(
        this.gameObject,
        "tint",
        true,
        false,
        duration,
        easing,
        Tween.CreateStepTint(renderer, renderer.color, to),
        to == Color.white ? null : () => this.AnimateTint(Color.white, duration, easing)
      );
    }
  }
}
