/*
 * Is one cell of a Level. Level creates it with x, y, sort and rotate, and Start draws it from the
 * sort. In Start, -3 shows concrete, -2 is drilled and opens a tunnel, -1 is drilled and ruined,
 * and other sorts get a sprite and, if they are animated, an animator. Drilling removes the
 * collider and calls Level.CreateTunnel so the cell and its neighbours change shape.
 */
using UnityEngine;
using BradaLix.Collections;

namespace BradaLix
{
	public sealed class Tile: MonoBehaviour
	{
		public static readonly string[] tunnels= new string[]{ "00000101", "00000110", "00001000", "00001110", "00001111", "00011011", "00011101", "10001100", "10001111", "10011101", "10011111", "10101111", "11101111", "11111111", "11102112", "10102112", "10011201", "10011102", "00011102", "10002100", "10001200", "00012011" };

		[HideInInspector] public Level level;
		[HideInInspector] public int x= -1;
		[HideInInspector] public int y= -1;
		[HideInInspector] public int sort= -1;
		[HideInInspector] public int rotate= 0;

		private SpriteRenderer renderer;
		private bool isDrilled= false;

		/// <summary>
		/// Drilled tiles count as tunnels whatever their sort.
		/// </summary>
		public bool isTunnel
		{
			get
			{
				return isDrilled || (sort >= -2 && sort <= 13);
			}
		}

		/// <summary>
		/// Used on the explosion object. It looks up the grid tile at the same cell and drills it
		/// unless it is already a tunnel, then removes itself.
		/// </summary>
		public void Explode()
		{
			Tile tile= level.GetTile(x, y);
			if(tile != null && !tile.isTunnel)
			{
				tile.Drill();
				tile.OnDrillComplete();
			}
			Destroy(gameObject);
		}

		public void Drill()
		{
			BoxCollider2D boxCollider= GetComponent<BoxCollider2D>();
			Destroy(boxCollider);
			isDrilled= true;
		}

		public void DestroyAnimator()
		{
			Animator animator= GetComponent<Animator>();
			if(animator != null) Destroy(animator);
		}

		public void Ruin()
		{
			DestroyAnimator();
			Destroy(renderer);
		}

		public void CreateTunnel(Sprite sprite)
		{
			renderer.sprite= sprite;
			SetRotation(rotate);
			DestroyAnimator();
		}

		/// <summary>
		/// Recursive, so the tunnel neighbours also re-match their shape.
		/// </summary>
		public void OnDrillComplete()
		{
			level.CreateTunnel(x, y, true);
		}

		private void Awake()
		{
			renderer= GetComponent<SpriteRenderer>();
		}

		private void Start()
		{
			if(sort == -3)
			{
				renderer.sprite= level.environment.concreteSprite;
			}
			else if(sort == -2)
			{
				Drill();
				OnDrillComplete();
			}
			else
			{
				SetRotation(rotate);

				if(sort == -1)
				{
					Drill();
					Ruin();
				}
				else
				{
					string nature= level.environment.model.nature;
					
					if(Tiles.IsAnimation(nature, sort))
					{
						Animator animator= gameObject.AddComponent<Animator>();
						animator.runtimeAnimatorController= ResourceLoader.Controller("Tiles/"+ nature);
						// Starts at a random point so animated tiles next to each other don't play
						// in step.
						animator.Play("Animation-"+ sort, -1, UnityEngine.Random.Range(0f, 1f));
					}

					renderer.sprite= Tiles.GetSprite(nature, sort);
					int[] tunnelSorts= Tiles.models[nature].tunnels;
					// Sorts listed in the model's tunnel array start drilled, so they have no
					// collider.
					foreach(int tunnelSort in tunnelSorts)
					{
						if(tunnelSort == sort)
						{
							Drill();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns about z by steps of 90 degrees. Negative values from Level.CreateTunnel turn the
		/// other way.
		/// </summary>
		private void SetRotation(int multiplier)
		{
			transform.eulerAngles= Vector3.forward * multiplier * 90;
		}
	}
}
