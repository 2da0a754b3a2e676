using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Advertisements;
using Storing.Collections;
using BradaLix.Collections;
using BradaLix.MachineParts;
using BradaLix.Transactions;
using BradaLix.UI;
using Tweens;

namespace BradaLix
{
    /// <summary>
    /// The drilling machine on Brain.machinePrefab. It moves on the tile grid with its own physics,
    /// drills in the held direction through Drill, and keeps its fuel, hull, cargo and wasted state
    /// in Machines.
    /// </summary>
    public sealed class Machine : MonoBehaviour
    {
        // One metre is 20 units, so a tile is 4 m.
        const float metre = 20f;
        // Brings the models' engine forces to the game's scale: rhinarium's 22500 / 3934 × 4 is
        // about 22.9 m/s², against the highlands' gravity of 9.78.
        const float engineScale = 4f;
        // Air resistance grows with the square of the speed.
        const float dragScale = 0.1f;
        // On the ground the tracks brake at friction × gravity × 4 m/s².
        const float frictionScale = 4f;
        const float cameraZ = -100f;
        // Fuel used and hull regained are stored at most once a second while they change.
        const float storeDelay = 1f;

        public static Machine equipped = null;

        public Drill drill;
        public Body body;
        public Cargo cargo;
        public Collisions collisions;
        public ParticleSystem muffler;
        public AudioSource engineAudioSource;
        public AudioSource propellerAudioSource;
        public AudioSource drillAudioSource;

        [HideInInspector] public string slug;
        [HideInInspector] public float axisHorizontal;
        [HideInInspector] public float axisVertical;
        [HideInInspector] public Drill.Direction axisDirection;

        private Machines.Model model;
        private Dictionary<string, float> properties = new Dictionary<string, float>();
        private Dictionary<string, bool> features = new Dictionary<string, bool>();

        private AudioClip engineStartAudioClip;
        private AudioClip engineIdleAudioClip;
        private AudioClip engineTrackingAudioClip;
        private AudioClip flyAudioClip;
        private AudioClip flyStopAudioClip;
        private AudioClip drillAudioClip;

        private float fuelValue;
        private float hullValue;
        // Seconds left before a wasted machine is repaired for nothing.
        private float repairTimeout;
        private Vector2 velocity;
        private Drill.Direction drillDirection;
        private bool isFrozen;
        private bool isPaused;
        private bool isRotating;
        private bool isDirty;
        private float storeTimeout;

        public float fuel
        {
            get { return fuelValue; }
            set
            {
                fuelValue = value;
                Store();
            }
        }

        public float hull
        {
            get { return hullValue; }
            set
            {
                hullValue = value;
                Store();
            }
        }

        public bool isWasted { get; private set; }

        /// <summary>
        /// 1 facing right, -1 facing left.
        /// </summary>
        public int orientation
        {
            get { return body.orientation < 0f ? -1 : 1; }
        }

        public int absoluteX
        {
            get { return Collisions.GetColumn(transform.position.x); }
        }

        /// <summary>
        /// level × 100 + row of the machine's centre; -1 on the surface, lower in the sky.
        /// </summary>
        public int absoluteY
        {
            get { return Collisions.GetRow(transform.position.y); }
        }

        // The first column right of the world's centre that no concrete covers: the surface start.
        private static int startColumn
        {
            get
            {
                int centre = Environment.equipped.iterations / 2;
                int column = centre;

                while(Array.IndexOf(Environment.equipped.model.concretes, column - centre) >= 0)
                {
                    column++;
                }

                return column;
            }
        }

        /// <summary>
        /// Replaces the equipped machine. The new one takes the old one's place, or the surface start
        /// when there was none, and restores its own state from Machines.
        /// </summary>
        public static void Create(string slug)
        {
            Transform child = Utils.Instantiate<Transform>(Brain.instance.machinePrefab, "Machine-" + slug);
            Machine machine = child.GetComponent<Machine>();

            if(equipped != null)
            {
                child.position = equipped.transform.position;
                Destroy(equipped.gameObject);
            }
            else
            {
                machine.Reset();
            }

            equipped = machine;
            machine.Prepare(slug);
        }

        /// <summary>
        /// The model's parameter plus the bought upgrade, e.g. rhinarium's cargo_capacity 10 with
        /// its level 2 upgrade gives 35. Kept until RefreshUpgrade.
        /// </summary>
        public float GetProperty(string name)
        {
            float value;

            if(!properties.TryGetValue(name, out value))
            {
                value = model.parameters[name];

                if(model.upgrades.ContainsKey(name))
                {
                    value += MachineUpgrades.instance.GetValue(slug, name);
                }

                properties.Add(name, value);
            }

            return value;
        }

        /// <summary>
        /// Whether the feature is installed on this machine. Kept until RefreshFeature.
        /// </summary>
        public bool GetPropertyAsBool(string name)
        {
            bool value;

            if(!features.TryGetValue(name, out value))
            {
                value = MachineFeatures.instance.IsEquipped(slug + "_" + name);
                features.Add(name, value);
            }

            return value;
        }

        public void RefreshUpgrade(string upgrade)
        {
            properties.Remove(upgrade);
        }

        public void RefreshFeature(string feature)
        {
            features.Remove(feature);
        }

        /// <summary>
        /// Stops the machine where it is until Unfreeze: no movement, turning or drilling.
        /// </summary>
        public void Freeze()
        {
            isFrozen = true;
            velocity = Vector2.zero;
        }

        /// <summary>
        /// A wasted machine stays frozen until it is healed.
        /// </summary>
        public void Unfreeze()
        {
            if(!isWasted)
            {
                isFrozen = false;
            }
        }

        public void PauseForUI()
        {
            isPaused = true;
            engineAudioSource.Stop();
            propellerAudioSource.Stop();
        }

        /// <summary>
        /// A teleport that finished while the interface waited is ignited here.
        /// </summary>
        public void ResumeFromUI()
        {
            isPaused = false;

            if(isFrozen && !body.isTeleporting && !drill.hasTile && !isWasted)
            {
                Ignite();
            }
        }

        /// <summary>
        /// Hull at 0 wastes the machine.
        /// </summary>
        public void Damage(float value)
        {
            if(isWasted)
            {
                return;
            }

            hull = Mathf.Max(hull - value, 0f);

            if(hull <= 0f)
            {
                Waste();
            }
        }

        /// <summary>
        /// The body's Teleporting clip calls OnTeleportBegin (the machine resets to the surface) and
        /// OnTeleportFinish (it ignites).
        /// </summary>
        public void Teleport()
        {
            Freeze();
            body.isJammed = true;
            body.isTeleporting = true;
        }

        /// <summary>
        /// Back to the surface start, standing still. A drill in progress ends first, so its tween
        /// no longer moves the machine; a teleporting machine stays frozen.
        /// </summary>
        public void Reset()
        {
            if(drill.hasTile)
            {
                gameObject.StopTween("drill");
                drill.OnComplete();

                if(body.isTeleporting)
                {
                    Freeze();
                }
            }

            transform.position = new Vector3(Collisions.GetX(startColumn), Collisions.GetY(-1), transform.position.z);
            velocity = Vector2.zero;
            collisions.Reset();
        }

        public void Ignite()
        {
            Unfreeze();
            body.isJammed = false;
            body.PlayEngineSound(engineStartAudioClip);
        }

        /// <summary>
        /// Called by the body when its turn ends: the body and the muffler face the other way.
        /// </summary>
        public void Flip()
        {
            body.Flip();
            PlaceMuffler();
            isRotating = false;
        }

        /// <summary>
        /// Fills fuel and hull for fuelProtein and hullProtein a missing unit each. Both are priced in
        /// coins, so it is one payment: not enough coins fills nothing.
        /// </summary>
        public void Recharge()
        {
            float capacity = GetProperty("fuel_capacity");
            float resistance = GetProperty("hull_resistance");
            int fuelUnits = Mathf.Max(Mathf.CeilToInt(capacity - fuel), 0);
            int hullUnits = Mathf.Max(Mathf.CeilToInt(resistance - hull), 0);

            if(fuelUnits == 0 && hullUnits == 0)
            {
                return;
            }

            VirtualPayment payment = new VirtualPayment
            {
                currency = model.fuelProtein.currency,
                price = fuelUnits * model.fuelProtein.price + hullUnits * model.hullProtein.price
            };

            try
            {
                payment.Proceed("recharge:" + slug);
            }
            catch(InsufficientBalanceException)
            {
                Toast.Create("insufficient_cash", Localization.Get("insufficient_cash"), 1f, Toast.dangerColor);
                return;
            }

            fuelValue = capacity;
            hullValue = resistance;
            Store();
        }

        /// <summary>
        /// Heals after a rewarded ad: the one loaded when the machine was wasted, or else one loaded
        /// and shown at once.
        /// </summary>
        public void HealFree()
        {
            if(Advertisement.IsLoadedRewarded(Brain.adMachineHeal))
            {
                Advertisement.ShowRewarded(Brain.adMachineHeal);
            }
            else
            {
                Advertisement.LoadRewarded(Brain.adFastMachineHeal, true, OnHealRewarded);
            }
        }

        /// <summary>
        /// Only a wasted machine is healed and charged, so a second click during the dialog's hide
        /// pays nothing.
        /// </summary>
        public void HealPay()
        {
            if(!isWasted)
            {
                return;
            }

            try
            {
                model.healer.Proceed("healer:" + slug);
            }
            catch(InsufficientBalanceException)
            {
                Toast.Create("insufficient_cash", Localization.Get("insufficient_cash"), 1f, Toast.dangerColor);
                return;
            }

            Heal();
        }

        /// <summary>
        /// Writes fuel, hull, cargo and the repair time left (empty when not wasted) to Machines.
        /// </summary>
        public void Store()
        {
            string wasted = isWasted ? repairTimeout.ToString(CultureInfo.InvariantCulture) : string.Empty;
            Machines.instance.Set(slug, string.Join(",", cargo.Export(false)), fuel, hull, wasted);
            isDirty = false;
            storeTimeout = storeDelay;
        }

        private void Prepare(string slug)
        {
            this.slug = slug;
            model = Machines.models[slug];
            drill.machine = this;
            body.machine = this;
            cargo.machine = this;

            string cargoValue;
            string wastedValue;
            Machines.instance.Get(slug, out cargoValue, out fuelValue, out hullValue, out wastedValue);
            cargo.Import(cargoValue);

            engineStartAudioClip = ResourceLoader.AudioClip("Machines/" + slug + "-Engine-Start");
            engineIdleAudioClip = ResourceLoader.AudioClip("Machines/" + slug + "-Engine-Idle");
            engineTrackingAudioClip = ResourceLoader.AudioClip("Machines/" + slug + "-Engine-Tracking");
            flyAudioClip = ResourceLoader.AudioClip("Machines/" + slug + "-Fly");
            flyStopAudioClip = ResourceLoader.AudioClip("Machines/" + slug + "-Fly-Stop");
            drillAudioClip = ResourceLoader.AudioClip("Machines/" + slug + "-Drill");

            PlaceMuffler();
            drill.Prepare();
            body.Prepare();
            isPaused = UserInterface.instance.isWaiting;

            if(!string.IsNullOrEmpty(wastedValue))
            {
                isWasted = true;
                repairTimeout = float.Parse(wastedValue, CultureInfo.InvariantCulture);
                OpenWastedDialog();
            }
            else
            {
                Ignite();
            }
        }

        private void PlaceMuffler()
        {
            Vector3 position = new Vector3(model.mufflerPosition.x * orientation, model.mufflerPosition.y, muffler.transform.localPosition.z);
            muffler.transform.localPosition = position;
        }

        /// <summary>
        /// Starts the repair timer of the model's repair seconds and preloads the heal ad.
        /// </summary>
        private void Waste()
        {
            isWasted = true;
            repairTimeout = model.repair;
            Store();
            OpenWastedDialog();
            Advertisement.LoadRewarded(Brain.adMachineHeal, false, OnHealRewarded);
        }

        private void OpenWastedDialog()
        {
            Freeze();
            body.isJammed = true;
            UserInterface.instance.dialog.SetPayment(model.healer);
            UserInterface.instance.dialog.Open();
        }

        private void OnHealRewarded(bool success)
        {
            if(success && isWasted)
            {
                Heal();
            }
        }

        private void Heal()
        {
            isWasted = false;
            hullValue = GetProperty("hull_resistance");
            Store();
            UserInterface.instance.dialog.Hide();
            Ignite();
        }

        /// <summary>
        /// Thrust from the engines (fly upwards and in the air, tracks on the ground) against
        /// gravity, air resistance and the ground's friction; no fuel, no thrust.
        /// </summary>
        private void Move(float deltaTime)
        {
            Environments.Model world = Environment.equipped.model;
            bool isGrounded = collisions.IsTouching(Drill.Direction.bottom);
            bool hasFuel = fuel > 0f;
            float up = hasFuel ? Mathf.Max(axisVertical, 0f) : 0f;
            float side = hasFuel ? axisHorizontal : 0f;
            float engine = isGrounded ? GetProperty("engine_tracks") : GetProperty("engine_fly");

            Vector2 acceleration = new Vector2(side * engine, up * GetProperty("engine_fly")) * engineScale / model.mass;
            acceleration.y -= world.gravity;
            // The drag is taken implicitly, so a long frame slows the machine without reversing it.
            velocity = (velocity + acceleration * deltaTime) / (1f + world.airResistance * dragScale * velocity.magnitude * deltaTime);

            if(isGrounded)
            {
                velocity.x = Mathf.MoveTowards(velocity.x, 0f, world.friction * world.gravity * frictionScale * deltaTime);
            }

            transform.position = collisions.Move(transform.position, ref velocity, velocity * metre * deltaTime);
            Consume(Mathf.Max(Mathf.Abs(side), up), deltaTime);

            SetTracking(isGrounded && side != 0f);
            SetFlying(!collisions.IsTouching(Drill.Direction.bottom));

            if(up > 0f)
            {
                body.LoopFlySound(flyAudioClip);
            }
            else if(propellerAudioSource.isPlaying && propellerAudioSource.clip == flyAudioClip)
            {
                body.PlayFlySound(flyStopAudioClip);
            }
        }

        // Turns the body towards the horizontal axis; the body calls Flip when the turn ends.
        private void Turn()
        {
            if(axisHorizontal != 0f && Mathf.Sign(axisHorizontal) != orientation && !isRotating)
            {
                isRotating = true;
                body.Rotate();
            }
        }

        /// <summary>
        /// Tells the steering which sides can be drilled now (a touching solid tile that Drill
        /// accepts), in its own frame (mirrored when the axis is inverted), and drills the held one.
        /// </summary>
        private void UpdateDrilling()
        {
            Tile target = null;

            for(Drill.Direction direction = Drill.Direction.top; direction <= Drill.Direction.left; direction++)
            {
                Tile tile = GetNeighbour(direction);
                bool active = fuel > 0f && tile != null && !tile.isTunnel && collisions.IsTouching(direction) && drill.CanProceed(tile);

                if(UserInterface.instance.steering != null)
                {
                    UserInterface.instance.steering.ToggleDirection(Human.invertAxis ? Steering.Invert(direction) : direction, active);
                }

                if(active && direction == axisDirection)
                {
                    target = tile;
                }
            }

            if(target != null)
            {
                drillDirection = axisDirection;
                SetTracking(false);
                SetFlying(false);
                drill.Proceed(target);
                body.PlayDrillSound(drillAudioClip);
            }
        }

        private Tile GetNeighbour(Drill.Direction direction)
        {
            int x = absoluteX;
            int y = absoluteY;

            switch(direction)
            {
                case Drill.Direction.top: y--; break;
                case Drill.Direction.right: x++; break;
                case Drill.Direction.bottom: y++; break;
                case Drill.Direction.left: x--; break;
            }

            // Environment moves rows outside 0..99 into the neighbouring level.
            return y >= 0 ? Environment.equipped.GetTile(0, x, y) : null;
        }

        private void Consume(float load, float deltaTime)
        {
            if(load > 0f && fuel > 0f)
            {
                fuelValue = Mathf.Max(fuelValue - model.consumption * load * deltaTime, 0f);
                isDirty = true;
            }
        }

        private void SetTracking(bool value)
        {
            if(body.isTracking != value)
            {
                body.isTracking = value;

                if(value)
                {
                    body.PlayEngineSound(engineTrackingAudioClip);
                }
            }
        }

        private void SetFlying(bool value)
        {
            if(body.isFlying != value)
            {
                body.isFlying = value;
            }
        }

        private void UpdateIndicators()
        {
            UserInterface ui = UserInterface.instance;
            ui.lifeIndicator.SetFuel(fuel, GetProperty("fuel_capacity"));
            ui.lifeIndicator.SetHull(hull, GetProperty("hull_resistance"));
            ui.altimeter.SetDepth(Mathf.Max(Mathf.RoundToInt((Collisions.GetY(-1) - transform.position.y) / metre), 0));
            ui.cargoIndicator.SetCargo(cargo.length, cargo.filling);
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            float fuelBefore = fuelValue;
            float hullBefore = hullValue;

            if(isWasted)
            {
                repairTimeout -= deltaTime;
                UserInterface.instance.dialog.SetTimer(Mathf.Max(repairTimeout, 0f) / model.repair);

                if(repairTimeout <= 0f)
                {
                    Heal();
                }
            }

            if(!isPaused)
            {
                if(GetPropertyAsBool("hull_regeneration") && !isWasted && hull < GetProperty("hull_resistance"))
                {
                    hullValue = Mathf.Min(hullValue + GetProperty("hull_regeneration_speed") * deltaTime, GetProperty("hull_resistance"));
                    isDirty = true;
                }

                if(!isFrozen)
                {
                    Turn();
                    Move(deltaTime);
                    UpdateDrilling();

                    // Out of fuel the machine is jammed (the muffler stops).
                    if(body.isJammed != (fuel <= 0f))
                    {
                        body.isJammed = fuel <= 0f;
                    }
                }

                if(drill.hasTile)
                {
                    Consume(1f, deltaTime);
                }

                bool isDrillingDown = drill.hasTile && drillDirection == Drill.Direction.bottom;

                if(body.isDrillingDown != isDrillingDown)
                {
                    body.isDrillingDown = isDrillingDown;
                }

                body.LoopEngineSound(engineIdleAudioClip);
            }

            UpdateIndicators();

            // Running engines and regeneration are stored once the values settle, and once a second
            // while they keep changing.
            if(isDirty)
            {
                storeTimeout -= deltaTime;

                if(storeTimeout <= 0f || (fuelValue == fuelBefore && hullValue == hullBefore))
                {
                    Store();
                }
            }
        }

        private void LateUpdate()
        {
            Brain.instance.MoveCamera(new Vector3(transform.position.x, transform.position.y, cameraZ));
        }

        private void OnApplicationPause(bool paused)
        {
            if(paused)
            {
                Store();
            }
        }

        private void OnDestroy()
        {
            Store();

            if(equipped == this)
            {
                equipped = null;
            }
        }
    }
}
