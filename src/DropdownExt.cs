/*
 * Extends a Unity Dropdown so each option carries a data object plus its own font style, text
 * color and background color. datas and the Dropdown's options are kept in the same order, so the
 * selected index reads straight into datas. When the list is clicked open, each item's look is
 * painted onto its shown row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using UnityEngine.EventSystems;



[RequireComponent(typeof(Dropdown))]
public class DropdownExt : MonoBehaviour, IPointerClickHandler 
{
	List<Dropdown.OptionData> opt = new List<Dropdown.OptionData>();

	public List<Item> datas = new List<Item>();


	public object GetSelectedData()
	{
		int selectedItem = GetComponent<Dropdown>().value;
		// With no items the value is 0, and datas[0] is out of range.
		return datas[selectedItem].data;
	}


	public int GetSelectedValue()
	{
		int selectedItem = GetComponent<Dropdown>().value;
		return selectedItem;
	}



	public string GetSelectedString()
	{
		int selectedItem = GetComponent<Dropdown>().value;
		return datas[selectedItem].title;
	}




	public void SetValue(int val)
	{
		GetComponent<Dropdown>().value = val;
	}






	public void AddItem(string _title, object _data, FontStyle _style, Color _color, Color _backgroundColor)
	{
		Item item = new Item(_title, _data, _style, _color, _backgroundColor);
		datas.Add(item);

		// Every option is rebuilt from datas on each add, which keeps the indexes aligned.
		BuildOpt();

		GetComponent<Dropdown>().ClearOptions();
		GetComponent<Dropdown>().AddOptions(opt);
	}


	public void Clear()
	{
		// Clears both lists and the Dropdown together, so the next AddItem starts again at index
		// 0.
		datas.Clear();
		opt.Clear();

		GetComponent<Dropdown>().ClearOptions();
	}



	void BuildOpt()
	{
		opt.Clear();
		foreach(Item item in datas)
		{
			opt.Add(new Dropdown.OptionData(item.title));
		}
	}


	public class Item
	{
		public string title;	public object data;
		public FontStyle style;
		public Color color;
		public Color backgroundColor;

		public Item(string _title, object _data, FontStyle _style, Color _color, Color _backgroundColor)
		{
			title = _title;
			data  = _data;
			style = _style;
			color = _color;
			backgroundColor = _backgroundColor;
		}
	}



	public void OnPointerClick(PointerEventData ev) 
	{
		Transform tr				= transform.Find("Dropdown List").Find("Viewport").Find("Content");

		// Child 0 is skipped, so row i takes the look of datas[i-1].
		for(int i = 1; i < tr.transform.childCount; i++)
		{
			Transform tr2 = tr.transform.GetChild(i);
			Text te 	 = tr2.GetComponentInChildren<Text>();
			te.fontStyle = datas[i-1].style;
			te.color     = datas[i-1].color;

			tr2.transform.Find("Item Background").GetComponent<Image>().color = datas[i-1].backgroundColor;
		}
	}

}
