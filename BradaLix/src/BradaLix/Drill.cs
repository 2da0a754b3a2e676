/*
 * Runs one drilling action of the machine into a neighbouring tile. Proceed checks CanProceed,
 * freezes the machine, chooses a hole sprite and rotation, starts the particles and tweens the
 * machine toward the tile. The tween calls OnStep every frame and OnComplete at the end. OnStep
 * shakes the machine and reveals hole sprites as the gap closes. OnComplete unfreezes, stops the
 * effects and applies the tile's outcome: earth revenue and fuel, mineral cargo with combo toasts,
 * artifact revenue, danger damage and discovery toasts. Prepare must run before any drilling
 * because it builds the particle systems, and the tile field is set only while a drill is running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Tweens;

namespace BradaLix
{
    public sealed class Drill : MonoBehaviour
    {
        /// <summary>
        /// Multiplied by the equipped model's gravity to get each particle system's gravity
        /// modifier.
        /// </summary>
        const float particleGravity = 100.0f;
        /// <summary>
        /// Seconds a mineral toast stays up; a same-sort combo resets the toast to this value.
        /// </summary>
        const float comboTimeout = 2.0f;
        /// <summary>
        /// Largest shake offset in OnStep, and also the distance under which the last hole sprite
        /// (holes[3]) is shown.
        /// </summary>
        const float vibrationOffset = 2.0f;
        /// <summary>
        /// Length in seconds of one shake cycle; the drill duration is split into whole cycles of
        /// this length.
        /// </summary>
        const float vibrationTime = 0.05f;

        public enum Direction
        {
            none,
            top,
            right,
            bottom,
            left
        }

        public Machine machine;

        [SerializeField]
        private Transform particles;

        [SerializeField]
        private SpriteRenderer[] holes;

        [SerializeField]
        private Transform holesTransform;

        /// <summary>
        /// One system per particle material of the equipped nature, built by Prepare and driven by
        /// PlayParticles and StopParticles.
        /// </summary>
        private ParticleSystem[] particleSystems;

        /// <summary>
        /// Seconds left during which CanProceed refuses; set by Prevent and counted down in Update.
        /// </summary>
        private float preventTimeout;

        /// <summary>
        /// Target of the drilling in progress, set in Proceed and cleared in OnComplete; OnStep and
        /// tilePosition dereference it, so they only work while it is set.
        /// </summary>
        private Tile tile;
        /// <summary>
        /// Tween length in seconds from Proceed; OnStep derives the shake count and amplitude from
        /// it.
        /// </summary>
        private float duration;
        /// <summary>
        /// Z rotation for the hole sprites: 0, 90, 180 or 270 depending on the drilling direction.
        /// </summary>
        private float angles;

        private int comboCount;
        /// <summary>
        /// Sort of the mineral the current combo toast counts, with comboCount as its length; -1
        /// matches no sort, so the first mineral always starts a fresh toast.
        /// </summary>
        private int comboSort = -1;

        public bool hasTile
        {
            get { return tile != null; }
        }

        public bool prevent
        {
            get { return preventTimeout > 0f; }
        }

        /// <summary>
        /// End point of the drill tween: the tile's x, 9.9 units below its y, at the machine's own
        /// z so the depth is kept.
        /// </summary>
        public Vector3 tilePosition
        {
            get { return new Vector3(tile.transform.position.x, tile.transform.position.y - 9.9f, machine.transform.position.z); }
        }

        /// <summary>
        /// Sets the fixed hole sprites and builds one particle system per particle material of the
        /// equipped nature, each as a child of particles.
        /// </summary>
        public void Prepare()
        {
            for(int i=1; i<=3; i++)
            {
                // holes[1..3] take holesSprites[4..6]; holes[0] takes one of holesSprites[0..3]
                // per drill in Proceed, so the array needs at least seven sprites.
                holes[i].sprite = Environment.equipped.holesSprites[i + 3];
            }

            string nature = Environment.equipped.model.nature;
            int count = BradaLix.Collections.Tiles.models[nature].particlesCount;

            Material[] materials = new Material[count];

            for(int i=0; i<count; i++)
            {
                materials[i] = ResourceLoader.Material("Tiles/" + nature + "/Particle-" + i);
            }

            Transform prefab = ResourceLoader.Prefab("Tiles/" + nature + "/Particle");
            particleSystems = new ParticleSystem[count];

            for(int i=0; i<particleSystems.Length; i++)
            {
                Transform transform = Utils.Instantiate<Transform>(prefab, "Particle-" + i, particles);

                ParticleSystemRenderer psr = transform.GetComponent<ParticleSystemRenderer>();
                psr.material = materials[i];

                ParticleSystem ps = transform.GetComponent<ParticleSystem>();
                ParticleSystem.MainModule main = ps.main;
                main.gravityModifierMultiplier = Environment.equipped.model.gravity * particleGravity;

                particleSystems[i] = ps;
            }
        }

        /// <summary>
        /// Replaces any timeout still running rather than adding to it, so a shorter value cuts a
        /// longer block short.
        /// </summary>
        public void Prevent(float timeout)
        {
            preventTimeout = timeout;
        }

        /// <summary>
        /// Checks, in order: an empty tile (sort -3), a danger tile that is neither reachable nor
        /// covered by drill_titan, a target farther than sqrt(8000), about 89.4 units, and an
        /// active Prevent block.
        /// </summary>
        public bool CanProceed(Tile target)
        {
            if(target.sort == -3) // nothing
            {
                return false;
            }

            string nature = target.level.environment.model.nature;

            if(BradaLix.Collections.Tiles.IsDanger(nature, target.sort) && !machine.GetPropertyAsBool("drill_titan") && !BradaLix.Collections.Tiles.IsReachable(nature, target.sort)) // dangerous?
            {
                return false;
            }

            if((machine.transform.position - target.transform.position).sqrMagnitude > 8000f)
            {
                return false;
            }

            if(prevent)
            {
                return false;
            }

            return true;
        }

        public void Proceed(Tile target)
        {
            if(!CanProceed(target))
            {
                return;
            }

            string nature = target.level.environment.model.nature;
            int sort = target.sort;

            tile = target;
            int X = machine.absoluteX;
            int Y = machine.absoluteY;
            // Absolute rows are level * 100 + row, so this is the level index; Y 257 gives 2.
            int indexY = Y / 100;

            // Deeper levels drill slower, up to 1.5 times the base. With drill_speed 0.5 on level
            // 5 the result is 0.5 * 1.2 = 0.6 s. From level 13 on, 0.52 is capped to 0.5.
            duration = machine.GetProperty("drill_speed") * (1f + Mathf.Min(indexY * 0.04f, 0.5f));

            if(BradaLix.Collections.Tiles.IsDanger(nature, sort))
            {
                // Danger tiles take twice as long, and the pain effect then spans the whole
                // doubled drill.
                duration *= 2f;

                if(!machine.GetPropertyAsBool("hull_invulnerability"))
                {
                    machine.body.ShowPain(duration, TweenEasing.Linear);
                }
            }

            machine.Freeze();
            tile.Drill();

            // Absolute row of the tile, in the same form as machine.absoluteY, so the two can be
            // compared.
            int tileY = (tile.level.index * 100) + tile.y;

            int dx1 = 0;
            int dy1 = 0;
            int dx2 = 0;
            int dy2 = 0;

            // The angle turns the hole sprites toward the drilling direction. The offsets pick the
            // two diagonal neighbours of the target on the machine's side: dx1, dy1 offset the
            // target to the first and dx2, dy2 to the second.
            if(X == tile.x)
            {
                // A machine row greater than the tile's puts both checked neighbours one row past
                // the target (dy = 1); the else branch also covers equal rows.
                if(Y > tileY)
                {
                    angles = 180f;
                    dx1 = -1;
                    dy1 = 1;
                    dx2 = 1;
                    dy2 = 1;
                }
                else
                {
                    angles = 0f;
                    dx1 = 1;
                    dy1 = -1;
                    dx2 = -1;
                    dy2 = -1;
                }
            }
            else if(X > tile.x)
            {
                angles = 270f;
                dx1 = 1;
                dy1 = 1;
                dx2 = 1;
                dy2 = -1;
            }
            else
            {
                angles = 90f;
                dx1 = -1;
                dy1 = -1;
                dx2 = -1;
                dy2 = 1;
            }

            int x1 = tile.x + dx1;
            int x2 = tile.x + dx2;

            Tile tile1 = Environment.equipped.GetTile(tile.level.index, x1, tile.y + dy1);
            Tile tile2 = Environment.equipped.GetTile(tile.level.index, x2, tile.y + dy2);

            // An existing neighbour blocks when it is not a tunnel. A missing one blocks only
            // outside the columns 0 to iterations - 1, so a missing in-range tile counts as open.
            bool isDead1 = (tile1 != null) ? !tile1.isTunnel : (x1 < 0 || x1 >= Environment.equipped.iterations);
            bool isDead2 = (tile2 != null) ? !tile2.isTunnel : (x2 < 0 || x2 >= Environment.equipped.iterations);

            // 0 means both neighbours are open, 1 that only the first is blocked, 2 only the
            // second, 3 both; it indexes holesSprites[0..3].
            int holeIndex = 0;

            if(isDead1 && isDead2)
            {
                holeIndex = 3;
            }
            else
            {
                if(isDead1)
                {
                    holeIndex = 1;
                }

                if(isDead2)
                {
                    holeIndex = 2;
                }
            }

            holes[0].GetComponent<SpriteRenderer>().sprite = Environment.equipped.holesSprites[holeIndex];
            holesTransform.eulerAngles = Vector3.forward * angles;

            // Emission scales inversely with duration: a 0.5 s drill gives a rate multiplier of
            // 20, a 2 s drill 5.
            PlayParticles(10f / duration);

            // Tweens the machine from where it stands to tilePosition over duration. GetStep turns
            // tween progress into OnStep calls, and OnComplete runs when it ends.
            TweenManager.AddTween(machine.gameObject, "drill", true, true, duration, TweenEasing.Linear, GetStep(machine.transform.position, tilePosition), OnComplete);

            machine.body.LoopDrillSound(Environment.equipped.drillIdleAudioClip);
            machine.collisions.Reset();
        }

        /// <summary>
        /// delta is tween progress from 0 to 1 and position the unshaken lerp point; the method
        /// shakes the machine and swaps hole sprites by the remaining gap.
        /// </summary>
        private void OnStep(float delta, Vector3 position)
        {
            GameObject h0 = holes[0].gameObject;
            GameObject h1 = holes[1].gameObject;
            GameObject h2 = holes[2].gameObject;
            GameObject h3 = holes[3].gameObject;

            // Vertical gap between the lerp point and the tile, clamped at 0; side drilling
            // recomputes it on x below.
            float distance = Mathf.Max(position.y - tile.transform.position.y, 0f);

            // Whole shake cycles over the drill: a 0.5 s drill gives 10. Because the count is
            // whole, sin is 0 at delta 0 and 1, vibration is 0.5 there, and the machine starts and
            // ends without offset.
            float fullvibration = Mathf.Floor(duration / vibrationTime);
            float vibration = (Mathf.Sin(delta * Mathf.PI * 2f * fullvibration) + 1f) / 2f;
            // Shorter drills shake harder, up to vibrationOffset: 0.5 s gives 3, capped to 2, and
            // 1.5 s gives 1.
            float vibrationAmount = Mathf.Min(vibrationOffset * 0.75f / duration, vibrationOffset);

            // The same offset goes on x and y, so the shake runs diagonally between -amount and
            // +amount.
            position.x += vibrationAmount * ((vibration * 2f) - 1f);
            position.y += vibrationAmount * ((vibration * 2f) - 1f);

            machine.transform.position = position;

            holesTransform.position = Utils.TranslateZ(tile.transform.position, -10);
            holesTransform.eulerAngles = Vector3.forward * angles;

            // At 90 or 270 degrees the drilling is sideways, so the horizontal gap is used
            // instead.
            if(holesTransform.eulerAngles.z % 180f != 0f)
            {
                distance = position.x - tile.transform.position.x;
            }

            distance = Mathf.Abs(distance);

            // Holes are revealed in stages as the gap closes. From 48 down to 25, holes[1] and
            // holes[0] appear. Under 25, holes[2] replaces holes[1]. Under 2, holes[3] replaces
            // both. The activeSelf checks make each switch happen once per stage.
            if(distance < vibrationOffset)
            {
                if(!h3.activeSelf)
                {
                    h3.SetActive(true);
                    h2.SetActive(false);
                    h1.SetActive(false);
                }

                return;
            }

            if(distance < 25f)
            {
                if(!h2.activeSelf)
                {
                    h2.SetActive(true);
                    h1.SetActive(false);
                }

                return;
            }

            if(distance < 48)
            {
                if(!h1.activeSelf)
                {
                    h1.SetActive(true);
                }

                // On the first row of level 0 with the sprites unrotated, holes[0] is not shown.
                if(tile.level.index == 0 && tile.y == 0)
                {
                    if(holesTransform.eulerAngles.z < 1.0f)
                    {
                        return;
                    }
                }

                if(!h0.activeSelf)
                {
                    h0.SetActive(true);
                }

                return;
            }
        }

        /// <summary>
        /// Ends a drill started by Proceed. The nature and sort are read before tile is cleared,
        /// because the outcome below depends on them after the tile has handled its own completion.
        /// </summary>
        public void OnComplete()
        {
            machine.body.StopDrillSound();
            machine.Unfreeze();

            holesTransform.ToggleChildren(false);

            StopParticles();

            string nature = tile.level.environment.model.nature;
            int sort = tile.sort;
            // Key in the form nature_sort, used for cargo entries and discovery records.
            string what = nature + "_" + sort;

            tile.OnDrillComplete();
            tile = null;

            if(BradaLix.Collections.Tiles.IsEntire(nature, sort))
            {
                if(machine.GetPropertyAsBool("cargo_sell_earth"))
                {
                    BradaLix.Collections.Tiles.Model model = BradaLix.Collections.Tiles.models[nature];
                    model.revenue.Reset();
                    model.revenue.Proceed(true);
                }

                // Drilling plain earth with fuel_bio adds one fuel up to capacity: 9.5 of 10
                // becomes 10.
                if(machine.GetPropertyAsBool("fuel_bio"))
                {
                    float capacity = machine.GetProperty("fuel_capacity");

                    if(machine.fuel < capacity)
                    {
                        machine.fuel = Mathf.Min(machine.fuel + 1f, capacity);
                    }
                }
            }

            if(BradaLix.Collections.Tiles.IsMineral(nature, sort))
            {
                BradaLix.Collections.Tiles.Mineral mineral = BradaLix.Collections.Tiles.models[nature].minerals[sort];

                // The first mineral of the tutorial advances the tutorial and shows no mineral
                // toast.
                bool isFirstDrilling = BradaLix.UI.UserInterface.instance.tutorialStep == 0;

                if(isFirstDrilling)
                {
                    BradaLix.UI.UserInterface.instance.NextTutorialStep();
                }

                bool isCargoAdded = machine.cargo.Add(what);

                if(isCargoAdded)
                {
                    if(!isFirstDrilling)
                    {
                        string uid = "drill_mineral_" + sort;
                        string title = BradaLix.Collections.Tiles.GetMineralTitle(nature, sort);

                        BradaLix.UI.Toast toast = BradaLix.UI.UserInterface.instance.GetToast(uid);

                        // Another mineral of the same sort while its toast is still up extends
                        // that toast and counts up, e.g. "3 × title". Otherwise a new toast starts
                        // the combo at 1.
                        if(comboSort == sort && toast != null && toast.isActive)
                        {
                            comboCount++;
                            toast.timeout = comboTimeout;
                            toast.SetMessage(string.Format(Localization.Get("drill_mineral"), comboCount + " × ", title));
                        }
                        else
                        {
                            bool isDiscovered = Human.HasDiscovered(what);

                            if(isDiscovered)
                            {
                                BradaLix.UI.Toast.Create(uid, string.Format(Localization.Get("drill_mineral"), string.Empty, title), comboTimeout);
                            }
                            else
                            {
                                Discover(uid, title, 0, sort, what);
                            }

                            comboSort = sort;
                            comboCount = 1;
                        }
                    }
                }
                else
                {
                    // A full cargo still gives the mineral's score points below.
                    BradaLix.UI.Toast.Create("drill_cargo_full", Localization.Get("drill_cargo_full"), 1f, BradaLix.UI.Toast.dangerColor);
                }

                BradaLix.UI.UserInterface.instance.profileIndicator.FadeIn(3f);
                Human.score += mineral.points;
            }

            if(BradaLix.Collections.Tiles.IsArtifact(nature, sort))
            {
                BradaLix.Collections.Tiles.Artifact artifact = BradaLix.Collections.Tiles.models[nature].artifacts[sort];
                string uid = "drill_artifact";

                bool isDiscovered = Human.HasDiscovered(what);

                if(isDiscovered)
                {
                    BradaLix.UI.Toast.Create(uid, Localization.Get("drill_artifact"), 1f);
                }
                else
                {
                    string title = Localization.Get("artifact_" + nature + "_" + sort + "_title");
                    Discover(uid, title, 1, sort, what);
                }

                switch(artifact.type)
                {
                    case BradaLix.Collections.Tiles.Artifact.Type.Random:
                        Dictionary<string, object> parameters = artifact.parameters;

                        float from = 0f;
                        // A value that fails to parse stays 0, so a bad range falls back toward 0.
                        float.TryParse(parameters["from"].ToString(), out from);

                        float to = 0f;
                        float.TryParse(parameters["to"].ToString(), out to);

                        float random = UnityEngine.Random.Range(from, to);

                        artifact.revenue.Reset();
                        artifact.revenue.Add(random);
                        // The random amount is added to the freshly reset revenue before it is
                        // paid out; fixed artifacts pay their revenue as it is.
                        artifact.revenue.Proceed(false);
                        break;

                    case BradaLix.Collections.Tiles.Artifact.Type.Fixed:
                        artifact.revenue.Proceed(false);
                        break;
                }

                BradaLix.UI.UserInterface.instance.profileIndicator.FadeIn(3f);
                Human.score += artifact.points;
                machine.cargo.PlayAudio(Environment.equipped.artifactAudioClip);
            }

            if(BradaLix.Collections.Tiles.IsDanger(nature, sort))
            {
                BradaLix.Collections.Tiles.Danger danger = BradaLix.Collections.Tiles.models[nature].dangers[sort];
                // A danger is worth a toast when it is new, or below when it actually dealt
                // damage.
                bool isNotable = !Human.HasDiscovered(what);

                // Effects apply only when the danger is reachable or drill_titan is owned;
                // hull_invulnerability cancels damage, and a value of 0 or less does nothing.
                if(danger.reachable || machine.GetPropertyAsBool("drill_titan"))
                {
                    switch(danger.type)
                    {
                        case BradaLix.Collections.Tiles.Danger.Type.Damage:
                            if(machine.GetPropertyAsBool("hull_invulnerability"))
                            {
                                break;
                            }

                            Dictionary<string, object> parameters = danger.parameters;

                            float value = 0f;
                            float.TryParse(parameters["value"].ToString(), out value);

                            if(value > 0f)
                            {
                                machine.Damage(value);
                                isNotable = true;
                            }

                            break;
                    }
                }

                if(isNotable)
                {
                    string uid = "drill_danger";

                    if(Human.HasDiscovered(what))
                    {
                        BradaLix.UI.Toast.Create(uid, Localization.Get("drill_danger"), 1f, BradaLix.UI.Toast.dangerColor);
                    }
                    else
                    {
                        string title = Localization.Get("danger_" + nature + "_" + sort + "_title");
                        Discover(uid, title, 2, sort, what);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps OnStep for the tween: each step lerps between the fixed start and end points by
        /// progress; the spent argument is unused.
        /// </summary>
        private UnityAction<float, float> GetStep(Vector3 from, Vector3 to)
        {
            return (delta, spent) =>
            {
                Vector3 lerp = Vector3.Lerp(from, to, delta);
                OnStep(delta, lerp);
            };
        }

        /// <summary>
        /// Shows a 4-second discovery toast whose button opens the wiki at the given section (0 for
        /// minerals, 1 for artifacts, 2 for dangers in the calls above) and the given sort. It then
        /// records the item, so later drills of it take the known-item path.
        /// </summary>
        private void Discover(string name, string title, int section, int sort, string item)
        {
            BradaLix.UI.Toast.Create(name, string.Format(Localization.Get("drill_discovered"), title), 4f, Localization.Get("drill_learn_more"), () =>
            {
                BradaLix.UI.Menu.MenuSection menuSection = BradaLix.UI.UserInterface.instance.menu.Open("settings", BradaLix.UI.Menu.MenuSettings.pageWiki).GetComponent<BradaLix.UI.Menu.MenuSection>();
                RectTransform wiki = menuSection.GetPageContent(BradaLix.UI.Menu.MenuSettings.pageWiki);
                BradaLix.UI.Menu.Slider dictionary = wiki.Find("Dictionary").GetComponent<BradaLix.UI.Menu.Slider>();
                BradaLix.UI.Menu.Slider papers = wiki.Find("Papers").GetComponent<BradaLix.UI.Menu.Slider>();
                dictionary.ForceSlideTo(section);
                papers.ForceSlideTo(sort + "");
            });

            Human.AddDiscovery(item);
        }

        private void PlayParticles(float rate)
        {
            for(int i=0; i<particleSystems.Length; i++)
            {
                ParticleSystem.EmissionModule emission = particleSystems[i].emission;
                // Sets the emission rate before playing, so every drill gets its own rate.
                emission.rateOverTimeMultiplier = rate;
                particleSystems[i].Play();
            }
        }

        private void StopParticles()
        {
            for(int i=0; i<particleSystems.Length; i++)
            {
                particleSystems[i].Stop();
            }
        }

        /// <summary>
        /// Tints every hole sprite with the shell colour each frame and counts down the Prevent
        /// block until it reaches zero or below.
        /// </summary>
        private void Update()
        {
            foreach(SpriteRenderer holeRenderer in holes)
            {
                holeRenderer.color = Brain.instance.shellColor;
            }

            if(prevent)
            {
                preventTimeout -= Time.deltaTime;
            }
        }
    }
}
