/*
 * Holds one shopping list as two observable collections, items still to buy and items in the cart,
 * and raises PropertyChanged so a bound view can update. TransferItem moves an item between the
 * collections, then announces both sums and stamps Date. CurrentItem keeps at most one item marked
 * Selected across both collections. SendViaEmail builds a fixed-width text body from the
 * collections, widening the shared MailPadding column for long names, and opens the phone's email
 * compose task. The parameterless constructor leaves both collections null, so the sums and
 * CurrentItem check for null.
 */
using Microsoft.Phone.Tasks;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;

namespace ShoppingList
{
	public class ListViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Width of the item-name column in mail text; it only grows, and the larger width stays
		/// for later sends on the same instance.
		/// </summary>
		[XmlIgnore]
		private int MailPadding = 30;
		#region Fields
		private string _name;
		private DateTime _date;
		private bool _selected;
		private ItemViewModel _currentItem;

		private ObservableCollection<ItemViewModel> _itemsOnList;
		private ObservableCollection<ItemViewModel> _itemsInCart;
		#endregion

		#region Constructors
		//for XMLSerializer
		public ListViewModel() { }
		
		/// <summary>
		/// Both collections start empty and Date is the creation time.
		/// </summary>
		public ListViewModel(string name)
		{
			this.ItemsOnList = new ObservableCollection<ItemViewModel>();
			this.ItemsInCart = new ObservableCollection<ItemViewModel>();
			this.Name = name;
			this.Date = DateTime.Now;
		}
		#endregion

		#region Properties
		public ObservableCollection<ItemViewModel> ItemsOnList
		{
			get { return _itemsOnList; }
			set
			{
				_itemsOnList = value;
			}
		}

		public ObservableCollection<ItemViewModel> ItemsInCart
		{
			get { return _itemsInCart; }
			set
			{
				_itemsInCart = value;
			}
		}

		/// <summary>
		/// Name, Date and Selected raise PropertyChanged only when the new value differs.
		/// </summary>
		public string Name 
		{ 
			set
			{
				if (value != this._name)
				{
					this._name = value;
					this.OnPropertyChanged("Name");
				}
			}
			get
			{
				return this._name;
			}
		}
		public DateTime Date
		{
			set
			{
				if (value != this._date)
				{
					this._date = value;
					this.OnPropertyChanged("Date");
				}
			}
			get
			{
				return this._date;
			}
		}
		public bool Selected
		{
			set
			{
				if (value != this._selected)
				{
					this._selected = value;
					this.OnPropertyChanged("Selected");
				}
			}
			get
			{
				return this._selected;
			}
		}

		[XmlIgnore]
		public ItemViewModel CurrentItem
		{
			get { return _currentItem; }
			// Clears the old item's flag, then sets every item in both collections to Selected
			// only if it is the same reference as the new one; assigning null just clears the old
			// item.
			set
			{
				if (this._currentItem != null)
				{
					this._currentItem.Selected = false;
				}

				this._currentItem = value;

				if (this._currentItem != null)
				{
					this._currentItem.Selected = true;

					if (ItemsInCart != null)
					{
						foreach (var item in ItemsInCart)
						{
							item.Selected = item == value;
						}
					}

					if (ItemsOnList != null)
					{
						foreach (var item in ItemsOnList)
						{
							item.Selected = item == value;
						}
					}
				}
			}
		}

		[XmlIgnore]
		public decimal CartSum
		{
			get
			{
				// Sums Price times Amount, e.g. 1.50 x 2 plus 3.00 x 1 gives 6.00; a null
				// collection gives 0.
				decimal result = new decimal(0);

				if (ItemsInCart != null)
				{
					foreach (var item in ItemsInCart)
						result = result + item.Price * item.Amount;
				}

				return result;
			}
		}

		[XmlIgnore]
		public decimal ListSum
		{
			get
			{
				decimal result = new decimal(0);

				if (ItemsOnList != null)
				{
					foreach (var item in ItemsOnList)
						result = result + item.Price * item.Amount;
				}

				return result;
			}
		}
		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		internal void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// The cart is checked first; an item in neither collection is not moved, but the notices
		/// and Date update still run.
		/// </summary>
		public void TransferItem(ItemViewModel item)
		{
			if (ItemsInCart.Contains(item))
			{
				this.ItemsInCart.Remove(item);
				this.ItemsOnList.Add(item);
			}
			else if (ItemsOnList.Contains(item))
			{
				this.ItemsOnList.Remove(item);
				this.ItemsInCart.Add(item);
			}

			// CartSum and ListSum are computed without setters, so their change notices must be
			// raised here.
			this.OnPropertyChanged("CartSum");
			this.OnPropertyChanged("ListSum");
			this.Date = DateTime.Now;
		}

		public void SendViaEmail(string to = null, MailContent content = MailContent.All)
		{
			EmailComposeTask emailTask = new EmailComposeTask();
			// A null or empty address leaves the recipient blank.
			if (!string.IsNullOrEmpty(to))
				emailTask.To = to;
			emailTask.Subject = string.Format(Resources.Mail_ShoppingListSubject,this.Name);

			StringBuilder list = new StringBuilder();

			if (content == MailContent.All || content == MailContent.List)
			{
				foreach (var item in ItemsOnList)
				{
					// A 32-character name with padding 30 makes it 37; this runs before the legend
					// and lines so they all share one width.
					if (item.ItemName.Length >= MailPadding)
						MailPadding = item.ItemName.Length + 5;
				}
				list.AppendFormat("{0}:",Resources.Mail_ShoppingListItemsOnList).AppendLine();
				list.AppendLine(MailItemsLegend);

				foreach (var item in ItemsOnList)
				{
					list.AppendLine(this.CreateLineForItemInMail(item));
				}

				// Item lines put their sum column ending at MailPadding + 26 characters when
				// values fit in 6, and "Total:" (6) plus MailPadding + 20 ends there too, so
				// totals right-align under it.
				list.AppendLine(string.Format("Total:{0}", this.ListSum.ToString("n2").PadLeft(MailPadding + 20)));
				list.AppendLine();
			}
			if (content == MailContent.All || content == MailContent.Cart)
			{
				foreach (var item in ItemsInCart)
				{
					if (item.ItemName.Length >= MailPadding)
						MailPadding = item.ItemName.Length + 5;
				}
				list.AppendFormat("{0}:",Resources.Mail_ShoppingListItemsNotOnList).AppendLine();
				list.AppendLine(MailItemsLegend);

				foreach (var item in ItemsInCart)
				{
					list.AppendLine(this.CreateLineForItemInMail(item));
				}

				list.AppendLine(string.Format("Total:{0}", this.CartSum.ToString("n2").PadLeft(MailPadding + 20)));
				list.AppendLine();
			}

			list.AppendLine(Resources.Mail_FootNote);
	
			emailTask.Body = list.ToString();
			emailTask.Show();
		}

		private string CreateLineForItemInMail(ItemViewModel item)
		{
			// Columns are 1 + 6 + 5 + MailPadding + 1 + 6 + 1 + 6 characters; a value longer than
			// 6 pushes later columns right.
			string line = string.Format("-{0}  x  {1} {2} {3}",
						  item.Amount.ToString("n2").PadLeft(6, ' '),
						  item.ItemName.PadRight(MailPadding),
						  item.Price.ToString("n2").PadLeft(6),
						  item.Sum.PadLeft(6));

			return line;
		}

		[XmlIgnore]
		private string MailItemsLegend 
		{
			get
			{
				// Uses the same MailPadding so the header lines up with the item-name column.
				return string.Format("  {0}    {1}  {2}  {3}", "Amount".PadLeft(6, ' '), "Item Name".PadRight(MailPadding), "Price", "Total");
			}
		}
		/// <summary>
		/// All writes both sections; List only ItemsOnList; Cart only ItemsInCart.
		/// </summary>
		public enum MailContent
		{
			All,
			Cart,
			List,
		}
	}
}
