using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using BradaLix.Collections;
using BradaLix.Transactions;
using BradaLix.UI;


namespace BradaLix.MachineParts {
  /// <summary>
  /// The minerals the machine carries, one "nature_sort" name ("earth_16") each; the machine keeps
  /// them comma-joined in Machines' cargo column.
  /// </summary>
  public sealed class Cargo : MonoBehaviour {
    public Machine machine;

    [SerializeField]
    private AudioSource audioSource;

    private readonly List<string> items = new List<string>();

    public int length {
      get { return this.items.Count; }
    }

    /// <summary>
    /// cargo_doubler doubles the upgraded capacity: 10 plus an upgrade of 25 gives 70.
    /// </summary>
    public float capacity {
      get {
        float value = this.machine.GetProperty("cargo_capacity");
        return this.machine.GetPropertyAsBool("cargo_doubler") ? value * 2f : value;
      }
    }

    /// <summary>
    /// 0 when empty, 1 when full.
    /// </summary>
    public float filling {
      get { return this.length / this.capacity; }
    }

    /// <summary>
    /// Splits at the last '_': "earth_16" gives "earth" and 16.
    /// </summary>
    public static void Parse(string what, out string nature, out int sort) {
      int underscore = what.LastIndexOf('_');
      nature = what.Substring(0, underscore);
      sort = int.Parse(what.Substring(underscore + 1));
    }

    public bool Add(string what) {
      if (this.length >= this.capacity) return false;
      this.items.Add(what);
      this.machine.Store();
      return true;
    }

    public void Drop(string name, int count) {
      for (int i = 0; i < count; i++) this.items.Remove(name);
      this.machine.Store();
    }

    public int GetLength(string name) {
      return this.items.Count(item => item == name);
    }

    /// <summary>
    /// Every item in the order it was loaded, or each name once when distinct.
    /// </summary>
    public string[] Export(bool distinct) {
      return distinct ? this.items.Distinct().ToArray() : this.items.ToArray();
    }

    /// <summary>
    /// Each mineral is a sale of its revenue, so the barter skill applies; the cargo is then
    /// empty.
    /// </summary>
    public void SellAll() {
      if (this.length == 0) return;
      foreach (string what in this.items) {
        string nature;
        int sort;
        Cargo.Parse(what, out nature, out sort);
        Revenue revenue = Tiles.models[nature].minerals[sort].revenue;
        revenue.Reset();
        revenue.Proceed(true);
      }
      this.items.Clear();
      this.machine.Store();
      UserInterface.instance.profileIndicator.FadeIn(3f);
    }

    public void PlayAudio(AudioClip clip) {
      this.audioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Takes the stored column back; null or empty is an empty cargo.
    /// </summary>
    public void Import(string value) {
      this.items.Clear();
      if (!string.IsNullOrEmpty(value)) this.items.AddRange(value.Split(','));
    }
  }
}
