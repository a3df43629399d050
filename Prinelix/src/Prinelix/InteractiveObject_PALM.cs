/*
 * A palm tree that grows fruit when placed and, when destroyed, is replaced by a chain of linked
 * log segments. Start or OnCustomMapLoaded spawns fruit at the crown and attaches it, and each hit
 * raises the trunk model and sprays wood chips. Destroy runs Lop, which releases the fruit and
 * builds base, body and top segments sized by _treeNumber. Lop then joins the segments with
 * unbreakable FixedJoints and above/below links, pushes the top segment away from the player, and
 * removes the palm. Save stores the attached fruit IDs, and Load re-attaches that fruit in
 * deferred callbacks.
 */
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_PALM : InteractiveObject
	{
		#region ConstVariables
		/// <summary>
		/// The vertical spacing between stacked segments. It also sets the heights of the top
		/// segment and the fruit spawner.
		/// </summary>
		private const float SEGMENT_OFFSET = 2.03f;
		#endregion
		#region InspectorVariables
		[SerializeField]
		private int _treeNumber = 1;

		[SerializeField]
		private Transform _treeTrunk = null;

		[SerializeField]
		private InteractiveObject_FOOD _fruit = null;

		[SerializeField]
		private GameObject _fruitSpawnerPrefab = null;

		[SerializeField]
		private GameObject _stump = null;

		[SerializeField]
		private GameObject _landingSpot = null;

		[SerializeField]
		private AudioClip _fallAudio = null;
		#endregion
		#region Variables
		/// <summary>
		/// Filled by Lop from bottom to top: base, body pieces, then top.
		/// </summary>
		private List<InteractiveObject_PALM_LOG> _segments = new List<InteractiveObject_PALM_LOG>();
		/// <summary>
		/// The fruit currently attached. AttachFruit and Fruit_Detached keep it in step, and Save
		/// writes it out as reference IDs.
		/// </summary>
		private List<InteractiveObject_FOOD> _fruits = new List<InteractiveObject_FOOD>();
		#endregion

		protected override void Start()
		{
			base.Start();

			// While a save is loading, fruit comes back through Load's deferred re-attach instead,
			// so none is generated here.
			if (LevelLoader.IsLoading) return;

			GenerateFruit();
		}

		public override void OnCustomMapLoaded()
		{
			base.OnCustomMapLoaded();

			GenerateFruit();
		}

		/// <summary>
		/// Example for _treeNumber 3: the base sits at local height 1.638, the body pieces at 3.668
		/// and 5.698 using TreeSegments[1] then [2], and the top at 1.65 + 2.03 * 3 = 7.74.
		/// </summary>
		void GenerateTreeSegments()
		{
			float segmentStartOffset = 1.638f;
			//Create base of tree
			Vector3 newSegmentPosition = new Vector3(
				_treeTrunk.localPosition.x,
				segmentStartOffset,
				_treeTrunk.localPosition.z);

			InteractiveObject_PALM_LOG newSegment =
				Instantiate(Singleton<TreeManager>.Instance.TreeSegments[0]) as InteractiveObject_PALM_LOG;
			newSegment.transform.rotation = transform.rotation;
			// Parenting briefly to the palm lets the local position be given in palm space.
			// Unparenting afterwards keeps the resulting world placement.
			newSegment.transform.parent = transform;
			newSegment.transform.localPosition = newSegmentPosition;
			newSegment.transform.parent = null;
			newSegment.TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
			newSegment.Parent();
			_segments.Add(newSegment);

			//Create body of tree
			if (_treeNumber != 1)
			{
				newSegmentPosition = new Vector3(_treeTrunk.localPosition.x, segmentStartOffset + SEGMENT_OFFSET, _treeTrunk.localPosition.z);

				int palmIndex = 1;
				// A two-high tree uses TreeSegments[2] for its single body piece. Taller trees
				// start with [1] and continue with [2].
				if (_treeNumber == 2)
				{
					palmIndex = 2;
				}
				for (int i = 1; i < _treeNumber; ++i)
				{
					newSegment = Instantiate(Singleton<TreeManager>.Instance.TreeSegments[palmIndex]) as InteractiveObject_PALM_LOG;
					newSegment.transform.rotation = transform.rotation;
					newSegment.transform.parent = transform;
					newSegment.transform.localPosition = newSegmentPosition;
					newSegment.transform.parent = null;
					newSegment.TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
					newSegment.Parent();
					_segments.Add(newSegment);

					newSegmentPosition += new Vector3(0, SEGMENT_OFFSET, 0);
					palmIndex = 2;
					if (_treeNumber == 4 && i == 3)
					{
						palmIndex = 1;
					}
				}
			}			

			//Create top of tree
			newSegment = Instantiate(Singleton<TreeManager>.Instance.TreeTopSegement) as InteractiveObject_PALM_LOG;
			newSegment.transform.rotation = transform.rotation;
			newSegment.transform.parent = transform;
			newSegment.transform.localPosition = new Vector3(0, 1.65f + SEGMENT_OFFSET * _treeNumber, 0);
			newSegment.transform.parent = null;
			newSegment.TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
			newSegment.Parent();
			_segments.Add(newSegment);
		}

		void GenerateFruit()
		{
			// Crown height: for _treeNumber 3 this is 1 + 2.03 * 3 = 7.09 above the palm's origin.
			Vector3 fruitPosition = new Vector3(0, 1.0f + SEGMENT_OFFSET * _treeNumber, 0);

			GameObject fruitSpawner = Instantiate(_fruitSpawnerPrefab) as GameObject;
			fruitSpawner.transform.parent = transform;
			fruitSpawner.transform.localPosition = fruitPosition;

			// The integer Random.Range excludes its upper bound, so 5 spawn points give a draw of
			// 0 to 4, which the Max raises to 1 to 4. The Min brings the count to 0 for a spawner
			// with no children.
			int randomValue = Mathf.Max(1, Random.Range(0, fruitSpawner.transform.childCount));
			randomValue = Mathf.Min(fruitSpawner.transform.childCount, randomValue);
			for (int i = 0; i < randomValue; ++i)
			{
				InteractiveObject_FOOD newFruit = Instantiate(_fruit) as InteractiveObject_FOOD;
				// Fruit takes the first randomValue spawn points in child order.
				Transform fruitSpawnTransform = fruitSpawner.transform.GetChild(i);
				newFruit.transform.position = fruitSpawnTransform.position;
				newFruit.transform.rotation = fruitSpawnTransform.rotation;
				newFruit.transform.parent = null;
				newFruit.TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
				newFruit.Parent();

				AttachFruit(newFruit, fruitSpawnTransform);
			}

			BravaNia.Destroy(fruitSpawner);
		}

		public override void Damage(float damage)
		{
			// Hits are ignored while the local player is climbing a ladder.
			if (PlayerRegistry.LocalPlayer.Movement.isClimbingLadder)
				return;

			base.Damage(damage);

            ParticleManager.CreateParticle(
                ParticleManager.Instance.woodChips,
                transform.position + (transform.up * .5f));

            // The trunk rises by 0.15 times damage over original health. For example, 25 damage on
            // 100 health lifts it 0.0375.
            Vector3 destroyOffset = new Vector3(0, ((0.15f) / (OriginalHealthPoints / damage)), 0);

			_treeTrunk.localPosition += destroyOffset;
		}

		public override void Destroy()
		{
			// Does not call base.Destroy. Lop passes the palm's gameObject to BravaNia.Destroy
			// itself.
			Lop();
		}

		void Lop()
		{
            GetComponent<BoxCollider>().enabled = false;
            
            // Fruit is released first, so _fruits is empty before the palm goes away.
            DetachFruit();            
            
            GenerateTreeSegments();

			int topSegmentIndex = 0;
			// Every segment except the top gets a joint to the next one up, matching the log rule
			// that each log owns the joint to the log above it.
			for (int i = 0; i < _segments.Count - 1; ++i)
			{
				InteractiveObject_PALM_LOG segment = _segments[i];
				FixedJoint segmentJoint = _segments[i].gameObject.AddComponent<FixedJoint>();
				InteractiveObject_PALM_LOG nextSegment = _segments[i + 1];

				segment.ConnectedAboveLog = nextSegment;
				if (i > 0)
				{
					InteractiveObject_PALM_LOG previousSegment = _segments[i - 1];
					segment.ConnectedBelowLog = previousSegment;
				}

				segmentJoint.connectedBody = nextSegment.rigidbody;
				// Infinite break limits keep physics forces from separating the chain. The joints
				// are instead removed when a log's Destroy breaks a link.
				segmentJoint.breakForce = float.PositiveInfinity;
				segmentJoint.breakTorque = float.PositiveInfinity;

				segment.FixedJoint = segmentJoint;
				segment.ConnectedAboveLog = nextSegment;

				topSegmentIndex++;
			}

			//TopSegment
			if (topSegmentIndex > 0)
			{
				// After the loop, topSegmentIndex equals Count - 1, the top segment, which gets
				// only a below link.
				InteractiveObject_PALM_LOG nextLowestSegment = _segments[topSegmentIndex - 1];
				_segments[topSegmentIndex].ConnectedBelowLog = nextLowestSegment;
			}

			// Example with three segments: 20 / 3 is 6 by integer division, so Max gives an
			// impulse of 10.
			float damageForce = Mathf.Max(10, 20 / _segments.Count);
			// The impulse goes along the local player's facing and is applied to the top segment.
			_segments[_segments.Count - 1].rigidbody.AddForce(PlayerRegistry.LocalPlayer.Movement.transform.forward * damageForce, ForceMode.Impulse);

			// The stump moves to the palm's parent, so it is no longer under the palm when the
			// palm's gameObject is passed to BravaNia.Destroy.
			_stump.transform.parent = transform.parent;

            transform.CheckForProjectilesInChildren();
            
            AudioManager.Instance.PlaySound(_fallAudio);

			BravaNia.Destroy(gameObject);
		}

		/// <summary>
		/// Subscribing to Detached lets the palm drop the fruit from _fruits once it detaches.
		/// </summary>
		public void AttachFruit(InteractiveObject_FOOD fruit, Transform position)
		{
			fruit.Attach(new StaticAttachingAnchor(position));
			fruit.Detached += Fruit_Detached;
			_fruits.Add(fruit);
		}

		void DetachFruit()
		{
			foreach (InteractiveObject_FOOD fruit in _fruits)
			{
				// The handler is unhooked before DetachFromImpact, so it cannot remove entries
				// from _fruits during this foreach. The list is cleared afterwards instead.
				fruit.Detached -= Fruit_Detached;
				fruit.DetachFromImpact();
                fruit.rigidbody.AddForce(PlayerRegistry.LocalPlayer.Movement.transform.forward * 4, ForceMode.VelocityChange);
            }

			_fruits.Clear();
		}

		private void Fruit_Detached(IAttachable sender)
		{
			InteractiveObject_FOOD fruit = sender as InteractiveObject_FOOD;
			fruit.Detached -= Fruit_Detached;
			_fruits.Remove(fruit);
		}

		#region Save

		public override JObject Save()
		{
			JObject data = base.Save();

			// Fruit are written as fields named [0]Fruit, [1]Fruit and so on, each holding a
			// reference ID. Load reads them back by child order.
			if (_fruits.Count > 0)
			{
				JObject fruitData = new JObject();

				for (int i = 0; i < _fruits.Count; i++)
				{
					fruitData.AddField("[" + i + "]Fruit", _fruits[i].ReferenceId);
				}

				data.AddField("Fruits", fruitData);
			}

			return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

			JObject fruitsData = data.GetField("Fruits");
			if (fruitsData != null)
			{
				for (int i = 0; i < fruitsData.Children.Count; ++i)
				{
					// referenceId is declared inside the loop, so each deferred callback captures
					// its own ID.
					string referenceId = fruitsData.Children[i].GetValue<string>();
					LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                    {
                        InteractiveObject_FOOD food = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(referenceId);
                        if (food != null)
                        {
                            // The fruit is anchored to its own loaded transform rather than to a
                            // spawn point.
                            AttachFruit(food, food.transform);
                        }
                    });
				}
			}
		}
		#endregion
	}
}
