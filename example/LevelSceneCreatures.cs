using Buildings;
using Level;
using Maps;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The town's life as the scene holds it: the helicopter, the stadium, the tech rocket, the T-Rex,
	/// two walking townspeople and the zombies of a crime wave (the mouse reaches the last three by their
	/// tagged colliders). Also the screens' clickable extras: each talk bubble and the fancy apartment's
	/// easter egg spot with the image it reveals.
	/// </summary>
	public static partial class LevelScene
	{
		private static void BuildCreatures(GameObject level, GameObject canvas)
		{
			var life = Root("Town Life", false);
			SkeletonAnimation Spine(string name, Vector3 position, string tag = null)
			{
				var creature = Child(life, name);
				creature.transform.position = position;
				if (tag == null) return creature.AddComponent<SkeletonAnimation>();
				creature.tag = tag;
				creature.AddComponent<Collider2D>();
				return creature.AddComponent<SkeletonAnimation>();
			}
			var helicopter = Spine("Helicopter", new Vector3(-2f, 3f, 0f));
			helicopter.gameObject.AddComponent<Helicopter>().SkeletonAnimation = helicopter;
			var stadium = Spine("Stadium", new Vector3(3f, -2f, 0f));
			stadium.gameObject.AddComponent<Stadium>().SkeletonAnimation = stadium;
			Spine("Tech Rocket", new Vector3(4f, 2f, 0f)).gameObject.AddComponent<TechRocket>();
			var trex = Spine("Trex", new Vector3(-4f, -2f, 0f), "TRex");
			// The T-Rex's starting animation, set on its skeleton in the scene.
			trex.AnimationState.SetAnimation(0, "Idle", true);
			trex.gameObject.AddComponent<Trex>().TrexSpine = trex;

			for (var i = 1; i <= 2; i++)
			{
				var peep = Child(life, "Peep " + i).AddComponent<Peep>();
				peep.Character = Child(peep.gameObject, "Peep " + i + " Character").AddComponent<SkeletonAnimation>();
				peep.Character.tag = "Peep";
				peep.Character.gameObject.AddComponent<Collider2D>();
				peep.Waypoints = new GameObject[3];
				for (var w = 0; w < peep.Waypoints.Length; w++)
				{
					peep.Waypoints[w] = Child(peep.gameObject, "Waypoint " + (w + 1));
					peep.Waypoints[w].transform.position = new Vector3(-3f + w * 1.5f, i - 1.5f, 0f);
				}
			}

			var zombies = new Zombie[3];
			for (var i = 0; i < zombies.Length; i++)
			{
				var spine = Spine("Zombie " + (i + 1), new Vector3(i - 1f, 0.5f, 0f), "Zombie");
				zombies[i] = spine.gameObject.AddComponent<Zombie>();
				zombies[i].Spine = spine;
				zombies[i].WayPoints.Add(new Vector3(i - 1f, -0.5f, 0f));
				zombies[i].WayPoints.Add(new Vector3(i - 0.5f, 0f, 0f));
			}
			level.GetComponent<PlayerInteractionManager>().Zombies = zombies;
			life.SetActive(true);

			foreach (var building in canvas.GetComponentsInChildren<Building>(true))
			{
				var bubble = building.transform.Find("Talk Bubble").gameObject;
				bubble.tag = "TalkBubble";
				bubble.AddComponent<Image>();
			}
			var home = level.GetComponent<BuildingManager>().PlayerHousingMenu.gameObject;
			var fancy = home.transform.Find("Fancy Background").gameObject;
			var spot = Child(fancy, "Painting");
			spot.tag = "FancyApartmentEasterEgg";
			spot.AddComponent<Image>();
			var developer = Child(fancy, "Dralevik").AddComponent<Image>();
			developer.gameObject.SetActive(false);
			Fields.Set(home.GetComponent<PlayerHousing>(), "_fancyEasterEggImages", new[] { developer });
		}
	}
}
