/*
 * Shows a shop item as a button: name label, icon, price tag with an optional discount marker, and
 * effect boxes. The price is the item's price, or 75% of it truncated to an int while OnSale is
 * set; the label refreshes on enable and in SetSale. Hovering or selecting shows the first
 * EffectCount effect boxes and, for items with a description, passes the item to the message
 * receiver. Leaving or deselecting hides the boxes and tells the receiver the item is deselected,
 * and disabling hides them too. For items with a description, MessageReceiver must be assigned
 * before any pointer or selection event.
 */
using I2.Loc;
using Menus;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.U2D;
using Items;

namespace Buildings.Items
{
	public class ItemButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		/// <summary>
		/// For example, a price of 150 sells for (int)(150 * 0.75) = 112, with the fraction
		/// dropped.
		/// </summary>
		private const float SalePercentage = 0.75f;

		[SerializeField] protected Item _item;
		[SerializeField] private Localize _nameLabel;
		[SerializeField] private Image _itemIcon;
		[SerializeField] private Button _button;
		[SerializeField] private GameObject _priceTag;
		[SerializeField] protected TextMeshProUGUI _priceLabel;
		[SerializeField] private Image _priceTagBackground;
		[SerializeField] private Image _discountMarker;
		[SerializeField] private TextMeshProButtonEffects _buttonEffects;
		[SerializeField] private bool _hasDescription;

		[SerializeField] private List<GameObject> __effectBoxes = default;
		[SerializeField] private List<Image> __effectBoxImages = default;
		/// <summary>
		/// Number of effect boxes toggled on hover, select and disable; a count past the box list's
		/// size throws.
		/// </summary>
		public int EffectCount;

		/// <summary>
		/// Read by GetItemPrice. Setting it through SetSale keeps the label and discount marker in
		/// step.
		/// </summary>
		[HideInInspector] public bool OnSale;

		private List<ItemEffectType> _effectTypes;

		private bool _hasEffects;
		private IItemMessageReceiver _messageReceiver;

		public bool HasEffects { get { return _hasEffects; } }

		public Localize NameLabel { get { return _nameLabel; } }

		public Item Item { get { return _item; } }
		public Button Button { get { return _button; } }
		public Image ItemIcon { get { return _itemIcon; } }

		public GameObject PriceTag { get { return _priceTag; } }
		public Image PriceTagImage { get { return _priceTagBackground; } }

		public TextMeshProButtonEffects ButtonEffects { get { return _buttonEffects; } }

		public List<Image> EffectImages { get { return __effectBoxImages; } }

		public IItemMessageReceiver MessageReceiver { set { _messageReceiver = value; } }

		private void Awake()
		{
			// Recomputed from the item, replacing any inspector value; _item must be assigned
			// before Awake.
			_hasDescription = !string.IsNullOrEmpty(_item.Description);
		}


		protected virtual void OnEnable()
		{
			// Refreshes the label each time the button appears, picking up any OnSale change made
			// while it was hidden.
			if (_item != null)
			{
				_priceLabel.text = "$" + GetItemPrice();
			}
		}

		public int GetItemPrice()
		{
			if(OnSale)
			{
				return (int)(_item.Price * SalePercentage);
			}
			else
			{
				return _item.Price;
			}
		}

		/// <summary>
		/// Stores the types and sets HasEffects. Hover, select and disable use EffectCount, not
		/// this list, to decide how many boxes to show.
		/// </summary>
		public void EnableEffectBoxes(List<ItemEffectType> types)
		{
			_effectTypes = types;
			_hasEffects = true;
		}

		public void ToggleEffects(bool show)
        {
			// Loops over _effectTypes.Count, so EnableEffectBoxes must run first and the box list
			// must be at least that long.
			for (int i = 0; i < _effectTypes.Count; i++)
			{
				__effectBoxes[i].SetActive(show);
			}
		}

		public void SetSale(bool onSale)
        {
			OnSale = onSale;
			if (_discountMarker != null)
			{
				_discountMarker.gameObject.SetActive(onSale);
			}

			if (onSale)
			{
				// Uses the same truncation as GetItemPrice.
				_priceLabel.text = "$" + (int)(_item.Price * SalePercentage);
			}
			else
            {
				_priceLabel.text = "$" + _item.Price;

			}
		}

		/// <summary>
		/// Odin inspector button that fills the labels from _item in the editor; it always shows
		/// the full price, ignoring any sale.
		/// </summary>
		[Button]
		public void DeveloperSetItemButtonData()
		{
			if (_item != null)
			{
				_priceLabel.text = "$" + _item.Price;
				_nameLabel.Term = _item.Name;
			}
		}

		private void OnDisable()
		{
			for (int i = 0; i < EffectCount; i++)
			{
				__effectBoxes[i].SetActive(false);
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			for (int i = 0; i < EffectCount; i++)
			{
				__effectBoxes[i].SetActive(true);
			}

			if (_hasDescription)
			{
				_messageReceiver.OnItemSelected(_item);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			for (int i = 0; i < EffectCount; i++)
			{
				__effectBoxes[i].SetActive(false);
			}
			if (_hasDescription)
			{
				_messageReceiver.OnItemDeselected();
			}
		}

		public void OnSelect(BaseEventData eventData)
		{
			for (int i = 0; i < EffectCount; i++)
			{
				__effectBoxes[i].SetActive(true);
			}
			if (_hasDescription)
			{
				_messageReceiver.OnItemSelected(_item);
			}
		}

		public void OnDeselect(BaseEventData eventData)
		{
			for (int i = 0; i < EffectCount; i++)
			{
				__effectBoxes[i].SetActive(false);
			}
			if (_hasDescription)
			{
				_messageReceiver.OnItemDeselected();
			}
		}
	}
}
