/*
 * Builds a hidden icon of up to four squares that displays a player count. GenerateObject creates
 * the object, and Init sets up four quads at zero scale plus show and hide animations.
 * GenerateShowForNumPlayers places the first numPlayers quads and returns an action that activates
 * the object, scales it up and grows those quads one after another in real time. Hiding shrinks
 * the object and every quad back to zero.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
  public class LeaderboardPlayerNumIcon : LemonObject
  {
    Quadrilateral[] m_quads;

    /// <summary>
    /// Distance of each quad's centre from the icon's origin along each axis.
    /// </summary>
    private float m_spacing = 2f;
    private float m_size1Player = 1.5f;
    private float m_size2Players = 1.5f;
    private float m_size4Players = 1.5f;

    /// <summary>
    /// Creates the object and runs Init, which sets up the quads and the show and hide actions the
    /// other methods rely on.
    /// </summary>
    public static LeaderboardPlayerNumIcon GenerateObject()
    {
      GameObject g = new GameObject();
      GameObject.Destroy(g.GetComponent<Collider>());
      g.AddComponent<MeshFilter>();
      g.AddComponent<MeshRenderer>();

      LeaderboardPlayerNumIcon l = g.AddComponent<LeaderboardPlayerNumIcon>();
      l.Init();

      return l;
    }

    private void Init()
    {
      this.name = "LeaderboardPlayerNumIcon";
      this.m_show.Add(new ScaleInterpolation(this.transform, Vector3.one, 0.2f, Ease.OutBack));
      this.m_hide.Add(new ScaleInterpolation(this.transform, Vector3.zero, 0.2f, Ease.InBack));

      this.m_quads = new Quadrilateral[4];

      for(int i=0; i < 4; i++)
      {
        Quadrilateral q = Quadrilateral.GenerateGameObject();
        q.SetShapeSquare(1f);
        q.AddOffset(new Vector3(0.1f, 0, 0));
        q.transform.parent = this.transform;
        // Quads stay invisible until a show action scales them up.
        q.transform.localScale = Vector3.zero;
        this.m_hide.Add(new ScaleInterpolation(q.transform, Vector3.zero, 0.2f, Ease.InSin));

        this.m_quads[i] = q;
      }

      this.transform.localScale = Vector3.zero;

      this.gameObject.SetActive(false);
    }

    public Action GenerateShowForNumPlayers(int numPlayers)
    {
      // A count below 1 yields a dummy action and shows nothing.
      if (numPlayers < 1) { return Action.dummy; }


      float quadSizes = m_size1Player;
      // Two players sit on a diagonal at (-2,-2) and (2,2), three form a triangle with the top
      // quad centred, and four fill the corners; three players use the four-player size.
      switch (numPlayers)
      {
        case 1:
          this.m_quads[0].transform.localPosition = Vector3.zero;
          quadSizes = this.m_size1Player;
          break;
        case 2:
          this.m_quads[0].transform.localPosition = new Vector3(-m_spacing, -m_spacing);
          this.m_quads[1].transform.localPosition = new Vector3(m_spacing, m_spacing);
          quadSizes = this.m_size2Players;
          break;
        case 3:
          this.m_quads[0].transform.localPosition = new Vector3(-m_spacing, -m_spacing);
          this.m_quads[1].transform.localPosition = new Vector3(m_spacing, -m_spacing);
          this.m_quads[2].transform.localPosition = new Vector3(0, m_spacing);
          quadSizes = this.m_size4Players;
          break;
        case 4:

          this.m_quads[0].transform.localPosition = new Vector3(-m_spacing, m_spacing);
          this.m_quads[1].transform.localPosition = new Vector3(m_spacing, -m_spacing);
          this.m_quads[2].transform.localPosition = new Vector3(-m_spacing, -m_spacing);
          this.m_quads[3].transform.localPosition = new Vector3(m_spacing, m_spacing);
          quadSizes = this.m_size4Players;
          break;
      }

      ActionParallelList a = new ActionParallelList();
      a.timeMode = TimeMode.Real;
      a.Add(new ActivateGameObject(this.gameObject, true));
      a.Add(m_show);

      Color color = StyleManager.currentPalette.special;
      for (int i=0; i < numPlayers; i++)
      {
        // Quad i starts after i * 0.05 s and grows for 0.1 s, so four players start at 0, 0.05,
        // 0.1 and 0.15 s.
        a.AddWithDelay(new ScaleInterpolation(m_quads[i].transform, Vector3.one * quadSizes, 0.1f, Ease.InBack), i * 0.05f);
      }

      return a;
    }

    /// <summary>
    /// Applies the passed color to the base object and to all four quads.
    /// </summary>
    public override void SetColor(Color color)
    {
      base.SetColor(color);

      Color quadColor = StyleManager.currentPalette.special;
      for (int i = 0; i < 4; i++)
      {
        m_quads[i].SetColor(color);
      }
    }
  }

}
