using UnityEngine;


namespace BradaLix.MachineParts {
  /// <summary>
  /// Keeps the machine's box out of the solid cells of the tile grid and tells which sides touch
  /// one. Columns are centred at column × 80 - tileOffsetX; absolute row r (level × 100 + row)
  /// spans y from -r × 80 down to -(r + 1) × 80, so rows below 0 are the sky.
  /// </summary>
  public sealed class Collisions : MonoBehaviour {
    public const float tileSize = 80f;
    // A machine resting on a floor stands 9.9 below its cell's centre, where Drill ends its tween.
    public const float halfWidth = 30f;
    public const float halfHeight = 30.1f;
    // The sky above this many rows is a world edge.
    private const int skyRows = 10;
    private const float epsilon = 0.1f;
    private const float skin = 0.5f;
    private const float maxStep = 40f;

    private readonly bool[] contacts = new bool[5];

    public static int GetColumn(float x) {
      return Mathf.FloorToInt((x + Environment.equipped.tileOffsetX + tileSize / 2f) / tileSize);
    }

    public static int GetRow(float y) {
      return Mathf.FloorToInt(-y / tileSize);
    }

    public static float GetX(int column) {
      return column * tileSize - Environment.equipped.tileOffsetX;
    }

    /// <summary>
    /// The y of a machine resting on the floor of the row; row -1 stands on the surface at 30.1.
    /// </summary>
    public static float GetY(int row) {
      return -(row + 1) * tileSize + halfHeight;
    }

    /// <summary>
    /// The world's sides and the sky's top are solid, the rest of the sky is open, and below the
    /// surface every cell that is not a tunnel (or not loaded) is solid.
    /// </summary>
    public static bool IsSolid(int column, int row) {
      if (column < 0 || column >= Environment.equipped.iterations || row < -skyRows) return true;
      if (row < 0) return false;
      return !Environment.equipped.IsTunnel(0, column, row);
    }

    public bool IsTouching(Drill.Direction direction) {
      return this.contacts[(int) direction];
    }

    public void Reset() {
      for (int i = 0; i < this.contacts.Length; i++) this.contacts[i] = false;
    }

    /// <summary>
    /// Moves the box by delta one axis at a time, in steps of at most half a tile, stops it at the
    /// first solid cell and zeroes the velocity along that axis; then notes the touching sides.
    /// </summary>
    public Vector3 Move(Vector3 position, ref Vector2 velocity, Vector2 delta) {
      int steps = Mathf.Max(1, Mathf.CeilToInt(Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y)) / maxStep));
      for (int i = 0; i < steps; i++) {
        if (this.MoveX(ref position, delta.x / steps)) velocity.x = 0f;
        if (this.MoveY(ref position, delta.y / steps)) velocity.y = 0f;
      }

      float left = position.x - halfWidth, right = position.x + halfWidth;
      float top = position.y + halfHeight, bottom = position.y - halfHeight;
      this.contacts[(int) Drill.Direction.top] = this.IsRowSolid(GetRow(top + skin), left, right);
      this.contacts[(int) Drill.Direction.bottom] = this.IsRowSolid(GetRow(bottom - skin), left, right);
      this.contacts[(int) Drill.Direction.right] = this.IsColumnSolid(GetColumn(right + skin), top, bottom);
      this.contacts[(int) Drill.Direction.left] = this.IsColumnSolid(GetColumn(left - skin), top, bottom);
      return position;
    }

    private bool MoveX(ref Vector3 position, float dx) {
      position.x += dx;
      float top = position.y + halfHeight, bottom = position.y - halfHeight;
      if (dx > 0f) {
        int column = GetColumn(position.x + halfWidth - epsilon);
        if (!this.IsColumnSolid(column, top, bottom)) return false;
        position.x = GetX(column) - tileSize / 2f - halfWidth;
        return true;
      }
      if (dx < 0f) {
        int column = GetColumn(position.x - halfWidth + epsilon);
        if (!this.IsColumnSolid(column, top, bottom)) return false;
        position.x = GetX(column) + tileSize / 2f + halfWidth;
        return true;
      }
      return false;
    }

    private bool MoveY(ref Vector3 position, float dy) {
      position.y += dy;
      float left = position.x - halfWidth, right = position.x + halfWidth;
      if (dy < 0f) {
        int row = GetRow(position.y - halfHeight + epsilon);
        if (!this.IsRowSolid(row, left, right)) return false;
        position.y = -row * tileSize + halfHeight;
        return true;
      }
      if (dy > 0f) {
        int row = GetRow(position.y + halfHeight - epsilon);
        if (!this.IsRowSolid(row, left, right)) return false;
        position.y = -(row + 1) * tileSize - halfHeight;
        return true;
      }
      return false;
    }

    // Whether a solid cell of the row lies under the box's width.
    private bool IsRowSolid(int row, float left, float right) {
      for (int column = GetColumn(left + epsilon); column <= GetColumn(right - epsilon); column++) {
        if (IsSolid(column, row)) return true;
      }
      return false;
    }

    // Whether a solid cell of the column lies beside the box's height.
    private bool IsColumnSolid(int column, float top, float bottom) {
      for (int row = GetRow(top - epsilon); row <= GetRow(bottom + epsilon); row++) {
        if (IsSolid(column, row)) return true;
      }
      return false;
    }
  }
}
