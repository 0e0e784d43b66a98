// Stand-in for Unity's UI module (UnityEngine.UI): only the members the game calls; nothing is drawn.
namespace UnityEngine.UI {
  public class Graphic : Behaviour { public Material material; }
  public class Text : Graphic { public string text = ""; }
  public class Image : Graphic {
    public enum Type { Simple, Sliced }
    public Sprite sprite;
    public Type type;
  }
  public class RawImage : Graphic { public Texture texture; }
  public class Button : Behaviour {
    public bool interactable = true;
    public Image image { get { return GetComponent<Image> (); } }
  }
}
