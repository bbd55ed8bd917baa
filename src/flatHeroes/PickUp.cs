using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// A square that players hit to score (catch mode) or to trigger a moment of a cutscene. It
	/// sleeps a random appear time, shows at nextPosition or a random place of the scenario, and
	/// stays for activeTime (forever when not positive). As a mode icon it leaves the count-down
	/// once enabled and comes into play as modeAfterIcon.
	/// </summary>
	public class PickUp : LemonObject
	{
		public enum Mode { Icon, Ball, JustOnce }
		public enum Status { Deactive, Sleep, Active, UnSetIcon }

		public static lemon.Event onUse = new lemon.Event();

		public Mode mode = Mode.JustOnce;
		public Mode modeAfterIcon = Mode.Ball;
		public float appearTimeMin = 1.0f;
		public float appearTimeMax = 3.0f;
		public float activeTime = -1.0f;
		public float defaultScale = 0.3f;

		public TwoSidedRoundedQuadrillateral c_twoSidedMeshControl;
		public Collider c_trigger;

		public Status status { get; private set; }
		public PlayerStats lastUser { get; private set; }

		private Vector3 m_nextPosition;
		private bool m_hasNextPosition;
		private float m_timer;

		public static PickUp GenerateObject()
		{
			GameObject go = new GameObject("PickUp");
			PickUp pickUp = go.AddComponent<PickUp>();
			TwoSidedRoundedQuadrillateral quad = TwoSidedRoundedQuadrillateral.GenerateGameObject(StyleManager.powRoundness, 3, false);
			quad.transform.parent = go.transform;
			quad.transform.localPosition = Vector3.zero;
			quad.gameObject.tag = "PickUp";
			SphereCollider trigger = quad.gameObject.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 0.5f;
			pickUp.c_twoSidedMeshControl = quad;
			pickUp.c_trigger = trigger;
			pickUp.Init();
			return pickUp;
		}

		void Init()
		{
			ScaleInterpolation show = new ScaleInterpolation(transform, defaultScale, 0.3f, Ease.OutBack);
			show.useCurrentValueAsStart = true;
			m_show.Add(show);
			ScaleInterpolation hide = new ScaleInterpolation(transform, 0, 0.2f, Ease.InQuad);
			hide.useCurrentValueAsStart = true;
			m_hide.Add(hide);
			Reset();
		}

		public Vector3 nextPosition
		{
			get { return m_nextPosition; }
			set { m_nextPosition = value; m_hasNextPosition = true; }
		}

		public Vector3 currentPosition
		{
			get { return transform.position; }
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			c_twoSidedMeshControl.SetFrontColor(color);
		}

		public void OnPaletteChange()
		{
			SetColor(StyleManager.currentPalette.special);
		}

		public void SetStatus(Status newStatus)
		{
			status = newStatus;
			c_trigger.enabled = newStatus == Status.Active || newStatus == Status.UnSetIcon;
			switch (newStatus)
			{
				case Status.Deactive:
					Hide().Execute();
					break;
				case Status.Sleep:
					m_timer = Random.Range(appearTimeMin, appearTimeMax);
					if (transform.localScale.x > 0)
						Hide().Execute();
					break;
				case Status.UnSetIcon:
					Hide().Execute();
					break;
				case Status.Active:
					transform.position = m_hasNextPosition ? m_nextPosition : GetRandomPosition();
					m_hasNextPosition = false;
					m_timer = activeTime;
					Show().Execute();
					SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.PickUpAppear, gameObject);
					break;
			}
		}

		/// <summary>
		/// A point in the middle 70% of the scenario, outside the platforms, where no one could reach it
		/// (the last of 20 tries if every one falls in a platform).
		/// </summary>
		Vector3 GetRandomPosition()
		{
			ScenarioArea area = Game.Get().GetScenarioArea();
			Vector3 center = area.transform.position;
			float halfWidth = area.GetWidth() * 0.35f;
			float halfHeight = area.GetHeight() * 0.35f;
			for (int i = 0; ; i++)
			{
				Vector3 position = center + new Vector3(Random.Range(-halfWidth, halfWidth), Random.Range(-halfHeight, halfHeight), 0);
				if (i == 19 || !area.c_scenarioPlatforms.GetPlatforms().Exists(p => p.gameObject.activeInHierarchy && p.GetComponent<Collider>().bounds.Intersects(new Bounds(position, Vector3.zero))))
					return position;
			}
		}

		void Update()
		{
			switch (status)
			{
				case Status.Deactive:
					// A mode icon left on screen by the count-down leaves it once enabled.
					if (mode == Mode.Icon && transform.localScale.x > 0)
						SetStatus(Status.UnSetIcon);
					break;
				case Status.UnSetIcon:
					// Once the icon is gone the pickup comes into play in the arena.
					if (!Hide().IsActive())
					{
						mode = modeAfterIcon;
						SetStatus(Status.Active);
					}
					break;
				case Status.Sleep:
					m_timer -= Time.deltaTime;
					if (m_timer <= 0)
						SetStatus(Status.Active);
					break;
				case Status.Active:
					if (activeTime > 0)
					{
						m_timer -= Time.deltaTime;
						if (m_timer <= 0)
						{
							SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.PickUpHide, gameObject);
							SetStatus(mode == Mode.JustOnce ? Status.Deactive : Status.Sleep);
						}
					}
					break;
			}
		}

		/// <summary>
		/// The player caught it: the catch counts as a kill of the player, onUse is dispatched, and
		/// it sleeps until it appears again (or stays off when it shows just once).
		/// </summary>
		public void Use(PlayerStats player)
		{
			if (status != Status.Active && status != Status.UnSetIcon)
				return;
			lastUser = player;
			player.AddKill(this, PlayerStats.KillCause.Attack);
			SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.UsePickUp, gameObject);
			if (mode == Mode.Icon)
				mode = modeAfterIcon;
			SetStatus(mode == Mode.JustOnce ? Status.Deactive : Status.Sleep);
			onUse.Dispatch();
		}

		public void Deactivate()
		{
			SetStatus(Status.Deactive);
			transform.localScale = Vector3.zero;
		}

		public void Reset()
		{
			m_hasNextPosition = false;
			lastUser = null;
			status = Status.Deactive;
			c_trigger.enabled = false;
			transform.localScale = Vector3.zero;
			if (StyleManager.Get() != null)
				OnPaletteChange();
		}
	}
}
