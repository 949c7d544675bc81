// Stand-in for the engine's built-in components: Camera (orthographic), Renderer/SpriteRenderer, Sprite, Animator
// (records triggers) and Grid with a hexagonal point-top cell layout; no drawing is done.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Grid adds nothing to GridLayout here, so cellSize cannot be set and the layout is always the
    /// hexagonal one, unlike Unity's Grid, where cellSize and cellLayout are settable.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            var c = transform.position;
            return new Vector3((w.x - c.x) * pixelsPerUnit + Screen.width / 2f, (w.y - c.y) * pixelsPerUnit + Screen.height / 2f, w.z - c.z);
        }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Only "_Color" is kept, and any other property name is dropped, whereas Unity's SetColor
        /// stores a value under any name.
        /// </summary>
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
        public Material material { get; } = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
        /// <summary>Triggers set and not yet consumed, in order.</summary>
        public readonly List<string> Triggers = new List<string>();
        /// <summary>
        /// No state machine runs, and a trigger is only appended to Triggers, unlike Unity, where a
        /// trigger sets a parameter that transitions consume.
        /// </summary>
        public void SetTrigger(string name) => Triggers.Add(name);
    }

    /// <summary>Hexagonal point-top layout: rows are 3/4 of a cell apart and odd rows are shifted half a cell right.</summary>
    public class GridLayout : Behaviour
    {
        public Vector3 cellSize { get; } = new Vector3(0.8660254f, 1f, 1f);

        public Vector3 CellToWorld(Vector3Int cell)
        {
            float x = (cell.x + ((cell.y & 1) == 1 ? 0.5f : 0f)) * cellSize.x;
            float y = cell.y * cellSize.y * 0.75f;
            return transform.position + new Vector3(x, y, cell.z * cellSize.z);
        }

        public Vector3Int WorldToCell(Vector3 world)
        {
            var local = world - transform.position;
            int row = Mathf.RoundToInt(local.y / (cellSize.y * 0.75f));
            Vector3Int best = default;
            float bestDistance = float.MaxValue;
            for (int y = row - 1; y <= row + 1; y++)
            {
                int column = Mathf.RoundToInt(local.x / cellSize.x - ((y & 1) == 1 ? 0.5f : 0f));
                for (int x = column - 1; x <= column + 1; x++)
                {
                    var cell = new Vector3Int(x, y, 0);
                    var c = CellToWorld(cell) - transform.position;
                    float d = (c.x - local.x) * (c.x - local.x) + (c.y - local.y) * (c.y - local.y);
                    if (d < bestDistance) { bestDistance = d; best = cell; }
                }
            }
            return best;
        }
    }

    public class Grid : GridLayout { }
}
