/*
 * Keeps one level of a tiled environment as a table of cells, rows 0 to 99 by
 * environment.iterations columns, with keys "x-y" and values "sort:rotate". It saves the table to
 * a file and creates and destroys the tile objects. On Start the table is read from the file,
 * imported from a .exp file or freshly generated. Update then builds one row per frame, from 0 to
 * 99 when asyncStep is positive and from 99 down to 0 otherwise. After that it autosaves.
 * Destroy() turns the same row walk into teardown. Drilling calls CreateTunnel, which works out a
 * cell's tunnel sprite from its eight neighbours.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using BradaLix.Collections;
using static BradaLix.Collections.Environments;
using BradaLix.UI;

namespace BradaLix
{
	public sealed class Level: MonoBehaviour
	{
		[HideInInspector] public Environment environment;
		/// <summary>
		/// Also decides the top row of the game: cells where y + index &lt;= 0 get fixed edges in
		/// CreateTunnel, and only level 0 gets concrete and overheads in Discover.
		/// </summary>
		[HideInInspector] public int index= -1;
		/// <summary>
		/// Sign picks the walk direction in Load and Destroy. The walk stops when asyncFrom equals
		/// asyncTo.
		/// </summary>
		[HideInInspector] public int asyncStep= 1;
		[HideInInspector] public bool isLoaded= false;
		[HideInInspector] public bool autoload= true;

		/// <summary>
		/// Serialized state of every cell. Live Tile objects mirror it only for rows that have been
		/// created.
		/// </summary>
		private Dictionary<string, string> table;
		private Dictionary<string, Tile> tiles= new Dictionary<string, Tile>();

		/// <summary>
		/// Current row of the per-frame walk. -1 in both fields means no walk is running.
		/// </summary>
		private int asyncFrom= -1;
		private int asyncTo= -1;
		private bool destroy= false;
		/// <summary>
		/// Seconds since the last autosave. Only counted once loading has finished.
		/// </summary>
		private float saveTimeout;

		public bool isDiscovered
		{
			get
			{
				return File.Exists(path);
			}
		}

		public int asyncPosition
		{
			get
			{
				return asyncFrom;
			}
		}

		private string path
		{
			get
			{
				return Utils.persistentDataPath +"/"+ environment.slug +"_"+ index;
			}
		}

		/// <summary>
		/// Splits at the first hyphen, so "3-17" gives x=3, y=17.
		/// </summary>
		private static void ParsePosition(string position, out int x, out int y)
		{
			int hyphen= position.IndexOf('-');
			int.TryParse(position.Substring(0, hyphen), out x);
			int.TryParse(position.Substring(hyphen + 1), out y);
		}

		/// <summary>
		/// "5:2" gives sort=5, rotate=2. If a part fails to parse it is left as 0.
		/// </summary>
		private static void ParseValue(string value, out int sort, out int rotate)
		{
			int colon= value.IndexOf(':');
			int.TryParse(value.Substring(0, colon), out sort);
			int.TryParse(value.Substring(colon + 1), out rotate);
		}

		public bool HasTile(int x, int y)
		{
			return tiles.ContainsKey(x +"-"+ y);
		}

		public Tile GetTile(int x, int y)
		{
			return tiles.ContainsKey(x +"-"+ y) ? tiles[x +"-"+ y] : null;
		}

		/// <summary>
		/// Only overwrites cells that already exist and never adds keys, so the grid keeps its
		/// size.
		/// </summary>
		public void SetTile(int x, int y, int sort, int rotate)
		{
			if(table.ContainsKey(x +"-"+ y)) table[x +"-"+ y]= sort +":"+ rotate;
		}

		/// <summary>
		/// A live tile wins because it also counts as a tunnel once drilled. Rows not yet created
		/// fall back to the stored sort, where -2 to 13 count as tunnel. Missing cells are not
		/// tunnels.
		/// </summary>
		public bool IsTunnel(int x, int y)
		{
			Tile tile= GetTile(x, y);
			if(tile != null) return tile.isTunnel;

			if(table.ContainsKey(x +"-"+ y))
			{
				int sort= 0;
				int rotate= 0;
				ParseValue(table[x +"-"+ y], out sort, out rotate);
				return sort >= -2 && sort <= 13;
			}

			return false;
		}

		/// <summary>
		/// Builds a side string (top, right, bottom, left) and a corner string (top-left,
		/// top-right, bottom-right, bottom-left). In the side string "0" means the neighbour is a
		/// tunnel. In the corner string "0" means the corner and both sides next to it are open.
		/// When recursive, each neighbour that is a tunnel is also re-shaped through
		/// environment.CreateTunnel.
		/// </summary>
		public void CreateTunnel(int x, int y, bool recursive= false)
		{
			string tunnel= String.Empty;
			string ruin= String.Empty;
			string t0= "0";
			// At column 0 the left side is forced to "1" through t2. At any other column the right
			// side is forced, and the forced value is cleared again below for inner columns.
			string t1= x > 0 ? "1" : String.Empty;
			string t2= x > 0 ? String.Empty : "1";
			string r1= String.Empty;
			string r2= String.Empty;
			string r3= String.Empty;
			string r4= String.Empty;

			// Below the top row only the edge columns get fixed corners: the left corners at
			// column 0, the right corners at the last column.
			if(y + index > 0)
			{
				t0= String.Empty;
				if(x < 1 || x > environment.iterations - 2)
				{
					string r34= x > 0 ? String.Empty : "1";
					r4= r34;
					r1= r34;
					string r12= x > 0 ? "1" : String.Empty;
					r3= r12;
					r2= r12;
				}
			}
			else if(x > 0 && x < environment.iterations - 1)
			{
				r1= "x";
				r2= "x";
			}
			else
			{
				r1= x > 0 ? "x" : "2";
				r2= x > 0 ? "2" : "x";
				r3= x > 0 ? "1" : String.Empty;
				r4= x > 0 ? String.Empty : "1";
			}

			if(x > 0 && x < environment.iterations - 1)
			{
				t1= String.Empty;
				t2= String.Empty;
			}

			// The neighbour is always queried, even when t0 forces the side, because t_top is
			// reused for the corners.
			bool t_top= environment.IsTunnel(index, x, y - 1);
			if(t0 != String.Empty) tunnel+= t0;
			else
			{
				tunnel+= t_top ? "0" : "1";
				if(recursive && t_top) environment.CreateTunnel(index, x, y - 1);
			}

			bool t_right= environment.IsTunnel(index, x + 1, y);
			if(t1 != String.Empty) tunnel+= t1;
			else
			{
				tunnel+= t_right ? "0" : "1";
				if(recursive && t_right) environment.CreateTunnel(index, x + 1, y);
			}

			bool t_bot= environment.IsTunnel(index, x, y + 1);
			tunnel+= t_bot ? "0" : "1";
			if(recursive && t_bot) environment.CreateTunnel(index, x, y + 1);

			bool t_left= environment.IsTunnel(index, x - 1, y);
			if(t2 != String.Empty) tunnel+= t2;
			else
			{
				tunnel+= t_left ? "0" : "1";
				if(recursive && t_left) environment.CreateTunnel(index, x - 1, y);
			}

			if(r1 != String.Empty)
			{
				switch(r1)
				{
					case "x": ruin+= t_left ? "0" : "2"; break;
					case "y": ruin+= t_top ? "0" : "1"; break;
					default:  ruin+= r1; break;
				}
			}
			else
			{
				bool t_topLeft= environment.IsTunnel(index, x - 1, y - 1);
				ruin+= t_left && t_topLeft && t_top ? "0" : "1";
				if(recursive && t_topLeft) environment.CreateTunnel(index, x - 1, y - 1);
			}

			if(r2 != String.Empty)
			{
				switch(r2)
				{
					case "x": ruin+= t_right ? "0" : "2"; break;
					case "y": ruin+= t_top ? "0" : "1"; break;
					default:  ruin+= r2; break;
				}
			}
			else
			{
				bool t_topRight= environment.IsTunnel(index, x + 1, y - 1);
				ruin+= t_top && t_topRight && t_right ? "0" : "1";
				if(recursive && t_topRight) environment.CreateTunnel(index, x + 1, y - 1);
			}

			if(r3 != String.Empty) ruin+= r3;
			else
			{
				bool t_botRight= environment.IsTunnel(index, x + 1, y + 1);
				ruin+= t_right && t_botRight && t_bot ? "0" : "1";
				if(recursive && t_botRight) environment.CreateTunnel(index, x + 1, y + 1);
			}

			if(r4 != String.Empty) ruin+= r4;
			else
			{
				bool t_botLeft= environment.IsTunnel(index, x - 1, y + 1);
				ruin+= t_bot && t_botLeft && t_left ? "0" : "1";
				if(recursive && t_botLeft) environment.CreateTunnel(index, x - 1, y + 1);
			}

			Tile tileComponent= GetTile(x, y);

			// All four corners open means nothing is left to draw, so the cell becomes the ruined
			// sort -1.
			if(ruin == "0000")
			{
				if(tileComponent != null)
				{
					tileComponent.sort= -1;
					tileComponent.rotate= 0;
					tileComponent.Ruin();
				}
				SetTile(x, y, -1, 0);
				return;
			}

			int[] sorts= Collections.Tiles.models[environment.model.nature].tunnels;
			Sprite sprite= null;
			// Tries four offsets t. It reads four characters of each string starting at t through
			// CharAt and compares the eight characters with Tile.tunnels. A match at index i takes
			// sorts[i] from the model's tunnels array and stores rotation -t, so a pattern found
			// at offset 1 is stored as rotate -1.
			for(int t= 0; t < 4; t ++)
			{
				string tu= String.Empty;
				while(tu.Length < 4) tu+= tunnel.CharAt(t + tu.Length);
				for(int r= 0; r < 4; r ++)
				{
					string ru= String.Empty;
					while(ru.Length < 4) ru+= ruin.CharAt(t + ru.Length);
					for(int i= 0; i < Tile.tunnels.Length; i ++)
					{
						string pattern= Tile.tunnels[i];
						if(pattern != tu + ru) continue;
						int value= sorts[i];
						int rotation= -t;
						sprite= Collections.Tiles.GetSprite(environment.model.nature, value);
						if(tileComponent != null)
						{
							tileComponent.sort= value;
							tileComponent.rotate= rotation;
							tileComponent.CreateTunnel(sprite);
						}
						SetTile(x, y, value, rotation);
					}
					if(sprite != null) break;
				}
				if(sprite != null) break;
			}
		}

		/// <summary>
		/// Skips cells outside the columns, negative rows, concrete (-3) and rows not yet created.
		/// </summary>
		public void CreateExplosion(int x, int y, float animationOffset= 0f)
		{
			if(y < 0 || x < 0 || x > environment.iterations - 1) return;
			Tile tile= GetTile(x, y);
			if(tile != null && tile.sort != -3)
			{
				// A separate tile object is used for the explosion. It is not added to tiles, so
				// GetTile still returns the grid tile underneath.
				Transform child= Utils.Instantiate<Transform>(Brain.instance.tilePrefab, "Explode-"+ x +"-"+ y, transform);
				// Cells are 80 units apart. x=2, y=3 with tileOffsetX 0 gives (160, -280). z -10
				// puts the explosion in front of the grid tiles at z 0.
				child.localPosition= new Vector3(x * 80 - environment.tileOffsetX, -40 - y * 80, -10);
				Tile childTile= child.GetComponent<Tile>();
				childTile.level= this;
				childTile.x= x;
				childTile.y= y;
				Animator animator= childTile.gameObject.AddComponent<Animator>();
				animator.runtimeAnimatorController= ResourceLoader.Controller("Tiles/"+ environment.model.nature);
				animator.Play("Explode", -1, animationOffset);
			}
		}

		public void Load()
		{
			// Starts the per-frame row walk that Update runs while isLoaded is false.
			asyncFrom= asyncStep > 0 ? 0 : 99;
			asyncTo= asyncStep > 0 ? 99 : 0;
		}

		public void Save()
		{
			BinaryFormatter BF= new BinaryFormatter();
			// FileMode.Open needs the file to exist already. Start and Import create it before the
			// first Save.
			FileStream FS= File.Open(path, FileMode.Open);
			BF.Serialize(FS, table);
			FS.Close();
		}

		/// <summary>
		/// Only the first call counts.
		/// </summary>
		public void Destroy()
		{
			if(destroy) return;
			// When fully loaded, the whole level is walked for teardown and saved now, so
			// OnDestroy skips saving later.
			if(isLoaded)
			{
				asyncFrom= asyncStep > 0 ? 0 : 99;
				asyncTo= asyncStep > 0 ? 99 : 0;
				Save();
			}
			else
			{
				// While still loading, isLoaded is set so Update stops building. Teardown then
				// walks only the rows built so far: with asyncStep 1 and loading at row 40, rows 0
				// to 40 are destroyed.
				isLoaded= true;
				asyncTo= asyncFrom;
				asyncFrom= asyncStep > 0 ? 0 : 99;
			}
			destroy= true;
		}

		private void Start()
		{
			if(isDiscovered)
			{
				BinaryFormatter BF= new BinaryFormatter();
				FileStream FS= File.Open(path, FileMode.Open);
				try
				{
					table= (Dictionary<string, string>) BF.Deserialize(FS);
				}
				catch(InvalidCastException)
				{
					FS.Close();
					Discover();
				}
				finally
				{
					FS.Close();
				}
			}
			else
			{
				string dirname= environment.slug;
				// The .exp file name adds a suffix for these three slugs. Any other slug is used
				// unchanged.
				switch(environment.slug)
				{
					case "highlands": dirname+= "_garden"; break;
					case "lowlands":  dirname+= "_camp"; break;
					case "winterland": dirname+= "_ice"; break;
				}

				// Any failure while importing falls back to generating a fresh level.
				try
				{
					string oldpath= Application.persistentDataPath +"/"+ dirname +"_"+ index +".exp";
					if(File.Exists(oldpath))
					{
						Import(oldpath);
					}
					else
					{
						oldpath= Utils.persistentDataPath +"/"+ dirname +"_"+ index +".exp";
						if(File.Exists(oldpath))
						{
							Import(oldpath);
						}
						else Discover();
					}
				}
				catch(Exception)
				{
					Discover();
				}
			}

			if(autoload) Load();
		}

		private void Update()
		{
			// Teardown takes priority, one row per frame. The final row destroys the whole level
			// object.
			if(destroy && asyncFrom >= 0 && asyncTo >= 0)
			{
				for(int X= 0; X < environment.iterations; X ++) DestroyTile(X, asyncFrom);

				if(asyncFrom == asyncTo)
				{
					asyncFrom= -1;
					asyncTo= -1;
					Destroy(gameObject);
				}
				else asyncFrom+= asyncStep;
			}
			else if(isLoaded)
			{
				saveTimeout+= Time.deltaTime;
				if(saveTimeout > 100f)
				{
					saveTimeout= 0;
					Save();
				}
			}
			else if(asyncFrom >= 0 && asyncTo >= 0)
			{
				for(int X= 0; X < environment.iterations; X ++) CreateTile(X, asyncFrom);
				// Each built row adds environment.asyncProgress to the loader bar, if the loader
				// is showing.
				if(UserInterface.instance.loader.isLoading) UserInterface.instance.loader.IncreaseProgress(environment.asyncProgress);

				if(asyncFrom == asyncTo)
				{
					asyncFrom= -1;
					asyncTo= -1;
					isLoaded= true;
					// The environment is told only after the last row of the walk.
					environment.LevelLoaded(index);
				}
				else asyncFrom+= asyncStep;
			}
		}

		private void CreateTile(int x, int y, int sort, int rotate)
		{
			string key= x +"-"+ y;
			// Rows already built are not created again.
			if(tiles.ContainsKey(key)) return;
			Transform child= Utils.Instantiate<Transform>(Brain.instance.tilePrefab, "Tile-"+ key, transform);
			child.localPosition= new Vector3(x * 80 - environment.tileOffsetX, -40 - y * 80, 0);
			Tile childTile= child.GetComponent<Tile>();
			childTile.level= this;
			childTile.x= x;
			childTile.y= y;
			childTile.sort= sort;
			childTile.rotate= rotate;
			tiles.Add(key, childTile);
		}

		private void CreateTile(int x, int y)
		{
			int sort= 0;
			int rotate= 0;
			ParseValue(table[x +"-"+ y], out sort, out rotate);
			CreateTile(x, y, sort, rotate);
		}

		private void CreateTile(KeyValuePair<string, string> entry)
		{
			int x= 0;
			int y= 0;
			ParsePosition(entry.Key, out x, out y);
			int sort= 0;
			int rotate= 0;
			ParseValue(entry.Value, out sort, out rotate);
			CreateTile(x, y, sort, rotate);
		}

		private void DestroyTile(int x, int y)
		{
			string key= x +"-"+ y;
			if(!tiles.ContainsKey(key)) return;
			Destroy(tiles[key].gameObject);
		}

		/// <summary>
		/// Fills every cell with a random sort from the model and writes the table to a new file at
		/// path.
		/// </summary>
		private void Discover()
		{
			Model model= environment.model;
			Dictionary<int, float>[] minerals= model.minerals;
			int[] concretes= model.concretes;
			int[] overheads= Collections.Tiles.models[model.nature].overheads;
			int[] entires= Collections.Tiles.models[model.nature].entires;

			table= new Dictionary<string, string>(environment.iterations * 100);
			for(int X= 0; X < environment.iterations; X ++)
			{
				for(int Y= 0; Y < 100; Y ++)
				{
					int sort= 0;
					int rotate= 0;
					// Row 0 of level 0 uses overhead sorts. The columns at concrete + iterations/2
					// become concrete instead, so with 10 columns a concrete of -1 marks column 4.
					if(index == 0 && Y == 0)
					{
						sort= overheads[UnityEngine.Random.Range(0, overheads.Length)];
						foreach(int concrete in concretes)
						{
							if(X == concrete + environment.iterations/2)
							{
								sort= -3;
								break;
							}
						}
						table.Add(X +"-"+ Y, sort +":"+ rotate);
					}
					else
					{
						sort= entires[UnityEngine.Random.Range(0, entires.Length)];
						if(Y > 0)
						{
							if(Human.Luckiness(false) <= model.mineralRate)
							{
								// Levels past the end of the minerals array reuse the last mineral
								// table.
								int m= index < minerals.Length ? index : minerals.Length - 1;
								float r= Human.Luckiness(true);
								float t= 0f;
								// Weighted pick by running total. With weights {5: 0.3, 7: 0.7}
								// and r=0.5, 0.5 <= 0.3 fails, t becomes 0.3, then 0.5 <= 1.0
								// picks 7.
								foreach(KeyValuePair<int, float> pair in minerals[m])
								{
									if(r <= pair.Value + t)
									{
										sort= pair.Key;
										break;
									}
									t+= pair.Value;
								}
							}
							// Sort -2 is never placed in the last row (99).
							if(Human.Luckiness(false) <= model.earthquakeRate && Y < 99) sort= -2;
						}
						// Only sorts of 0 or more get a random quarter turn. Special sorts keep
						// rotate 0.
						if(sort >= 0) rotate= UnityEngine.Random.Range(0, 4);
						table.Add(X +"-"+ Y, sort +":"+ rotate);
					}
				}
			}

			BinaryFormatter BF= new BinaryFormatter();
			FileStream FS= File.Create(path);
			BF.Serialize(FS, table);
			FS.Close();
		}

		private void Import(string oldpath)
		{
			BinaryFormatter BF= new BinaryFormatter();
			FileStream FS= File.Open(oldpath, FileMode.Open);
			// Stored entries are converted from a Hashtable. For level 0 the concrete cells are
			// filled first, so entries from the file for those keys are skipped.
			table= new Dictionary<string, string>(environment.iterations * 100);

			Hashtable old_table= (Hashtable) BF.Deserialize(FS);
			FS.Close();
			if(index == 0)
			{
				Model model= environment.model;
				int[] concretes= model.concretes;
				for(int X= 0; X < environment.iterations; X ++)
				{
					foreach(int concrete in concretes)
					{
						if(X == concrete + environment.iterations/2)
						{
							table.Add(X +"-0", "-3:0");
							break;
						}
					}
				}
			}
			foreach(DictionaryEntry entry in old_table)
			{
				string key= (string) entry.Key;
				string value= (string) entry.Value;
				int sort= 0;
				int rotate= 0;
				ParseValue(value, out sort, out rotate);
				// Sorts of 43 and above are shifted down by 30, so 50 becomes 20.
				if(sort >= 43) sort-= 30;
				if(!table.ContainsKey(key)) table.Add(key, sort +":"+ rotate);
			}

			if(environment.slug == "highlands" && index == 0)
			{
				for(int X= 0; X < environment.iterations; X ++)
				{
					int sort= 0;
					int rotate= 0;
					ParseValue(table[X +"-0"], out sort, out rotate);
					if(sort == 72) table[X +"-0"]= "-3:0";
				}
			}

			// Creates an empty file so the Save below can open it with FileMode.Open. The .exp
			// file is removed first, so the import happens only once.
			FS= File.Create(path);
			FS.Close();
			File.Delete(oldpath);

			Save();
		}

		private void OnDestroy()
		{
			// Destroy() has already saved, so only the other ways of destroying the object save
			// here.
			if(!destroy) Save();
		}

		private void OnApplicationPause(bool paused)
		{
			if(paused) Save();
		}
	}
}
