using Prinelix.Serialization.Json;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
	public class Cooking : MonoBehaviour
	{
		// SerializeFields
		[PREFAB_PROCESSOR_GetComponent][SerializeField] private InteractiveObject_FOOD _food;
		[SerializeField] private bool _hasToBeCooked;
		[SerializeField] private float _cookingHours;
		
		// Fields
		private float _originalCookingHours;
		private bool _cooked;

		// Events
		public UnityEvent OnBeginCooking;
		public UnityEvent OnCooked;

		// Properties
		public InteractiveObject_FOOD Food
		{
			get => _food;
		}
		public bool HasToBeCooked
		{
			get => _hasToBeCooked;
			set => _hasToBeCooked = value;
		}
		public float CookingHours
		{
			get => _cookingHours;
			set => _cookingHours = value;
		}
		public float OriginalCookingHours
		{
			get => _originalCookingHours;
		}
		/// <summary>
		/// True if the food is already cooked, false otherwise.
		/// </summary>
		public bool Cooked
		{
			get => _cooked;
			set => _cooked = value;
		}

		// Methods
		private void Awake()
		{
			_originalCookingHours = _cookingHours;
		}
		/// <summary>
		/// Gets the remaining cooking time as a percentage of the original cooking time.
		/// </summary>
		/// <returns>Returns 0 if this food does not have to be cooked, otherwise a value between 0 and 100.</returns>
		public float GetCookingProgress()
		{
			// Returns the remaining time as a percentage, e.g. 1 of 4 hours left gives 25; it
			// falls to 0 as the food finishes cooking.
			if (_hasToBeCooked && _cookingHours >= 0f)
			{
				float scale = 1f / _originalCookingHours;
				float percent = Mathf.Abs(_cookingHours) * scale;
				float result = 100f * percent;
				return result;
			}
			return 0f;
		}
		/// <summary>
		/// Burn the food by heat.
		/// </summary>
		/// <param name="heat">Heat power per game hour.</param>
		public void Burn(float heat)
		{
			BurnManual(heat * GameTime.DeltaTimeHour);
		}
		/// <summary>
		/// Burn the food by hours.
		/// </summary>
		/// <param name="hours">Hours of cooking to apply.</param>
		public void BurnManual(float hours)
		{
			if (_cooked)
			{
				return;
			}

			// OnBeginCooking fires only while no time has yet been applied; with a full timer,
			// zero-hour calls can fire it again.
			if (_cookingHours == _originalCookingHours)
			{
				OnBeginCooking?.Invoke();
			}

			_cookingHours -= hours;
			// Clamping keeps the timer between 0 and the original, so overshoot cannot go
			// negative.
			_cookingHours = Mathf.Clamp(_cookingHours, 0f, _originalCookingHours);
			SetCookingInShader();
			if (_cookingHours <= 0f && !_cooked)
			{
				_cooked = true;
				// The prefix is added in front of any existing prefixes.
				Food.DisplayNamePrefixes = "Cooked " + Food.DisplayNamePrefixes;
				_food.TimePicked = GameTime.Now;
				OnCooked?.Invoke();
				Singleton<AudioManager>.Instance.PlaySoundAtPosition(Singleton<AudioManager>.Instance.SOUNDEFFECT_COOKING_COMPLETED, base.transform.position, 1f);
			}
		}
		private void SetCookingInShader()
		{
			// Shader value runs from 0 (raw) to 1 (done), e.g. 1 of 4 hours left gives 0.75.
			float value = _cooked ? 1f : Mathf.Clamp01(1f - _cookingHours / _originalCookingHours);
			for (int i = 0; i < _food.renderers.Length; i++)
			{
				_food.renderers[i].GetPropertyBlock(_food.PropertyBlock);
				_food.PropertyBlock.SetFloat("_Cooked", value);
				_food.renderers[i].SetPropertyBlock(_food.PropertyBlock);
			}
		}
		private void OnApplicationFocus(bool focus)
		{
			// The shader value is set again whenever the application gets focus back.
			if (focus)
			{
				SetCookingInShader();
			}
		}
		public JObject Save()
		{
			var data = new JObject();
			data.AddField("cookingPoints", JSerializer.Serialize(_cookingHours));
			return data;
		}

		public void Load(JObject data)
		{
			_cookingHours = data.GetField("cookingPoints").GetValue<float>();
			// A saved timer of zero or below restores the cooked state and name prefix without
			// firing OnCooked or the sound.
			if (_cookingHours <= 0f)
			{
				Food.DisplayNamePrefixes = "Cooked " + Food.DisplayNamePrefixes;
				_cooked = true;
			}
			SetCookingInShader();
		}
	}
}
