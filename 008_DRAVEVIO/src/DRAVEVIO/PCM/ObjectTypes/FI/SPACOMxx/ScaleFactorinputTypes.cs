namespace DRAVEVIO.PCM.ObjectTypes.FI.SPACOMxx
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	using DRAVEVIO.PCM.Data;

	// Base class for list editors, contains a listbox.
	// it just implements the EditStyle DropDown property and
	// encapsulates the behaviour for when an item is selected in the listbox

	public abstract class ListboxEditor : UITypeEditor 
	{
		/// <summary>
		/// One ListBox is kept per editor instance and reused across edits, which is why each
		/// EditValue clears it first.
		/// </summary>
		protected ListBox       listBox;
		protected IWindowsFormsEditorService editorService;

		public ListboxEditor()
		{
			// Create an instance of the ListBox and connect it
			// to the ItemSelected event handler
			//
			this.listBox = new ListBox();
			// Click closes the drop-down, so a single click both selects and confirms.
			// SelectedIndexChanged would also fire on keyboard moves.
			this.listBox.Click += new EventHandler(this.listBox_ItemSelected);
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Indicates that this editor can display a 
			// drop-down UI element
			//
			return UITypeEditorEditStyle.DropDown;
		}

		private void listBox_ItemSelected(object sender, EventArgs e)
		{
			// Close the drop-down UI
			//
			this.editorService.CloseDropDown();
		}
	}

	#region Single Choice Editor
	//**************** SingleChoiceEditor ****************//
	// Class for creating a static single choice editor
	//
	public class SingleChoiceEditor : ListboxEditor 
	{
		
		// EditValue is called to edit the value of the supplied 
		// object.		
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
		{  
			// Clear the contents of the listbox
			//
			this.listBox.Items.Clear();

			// Retrieve the editorService from the service
			// provider.
			this.editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			// Allowed values come from the attribute on the property. Without it the list stays
			// empty and the value is returned unchanged.
			EnumeratedValuesAttribute enumVals = (EnumeratedValuesAttribute)context.PropertyDescriptor.Attributes[typeof(EnumeratedValuesAttribute)];

			if(enumVals != null)
			{
				foreach(EnumeratedValue enumVal in enumVals.Values)
				{
					this.listBox.Items.Add(enumVal.Description);
				}
			}

			// Assign the UIElement to the dropdown.
			// DropDownControl() displays the editor.
			this.editorService.DropDownControl(this.listBox);

			// Return the user-selected value.
			//
			if(this.listBox.SelectedItem != null)
			{
				string selectedValue = this.listBox.SelectedItem.ToString();

				// Only entered when an item is selected, and the list holds items only when
				// enumVals was non-null. If two entries share a description, the first one wins.
				foreach(EnumeratedValue enumVal in enumVals.Values)
				{
					if(enumVal.Description == selectedValue)
					{
						return enumVal;					
					}
				}
			}

			// Reached when nothing is selected or no description matches; the base editor hands
			// back the incoming value, so the property is left unchanged.
			return base.EditValue(context, provider, value);
		}
	}

	#endregion

	#region Single Choice Dynamic Editor
	//**************** SingleChoiceDynamicEditor ****************//
	// Class for creating a dynamic single choice editor
	//
	public class SingleChoiceDynamicEditor : ListboxEditor 
	{
		
		// EditValue is called to edit the value of the supplied 
		// object.		
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
		{    			
			// Clear the contents of the listbox
			//
			this.listBox.Items.Clear();
			// Add an empty item to the list
			//
			this.listBox.Items.Add("");

			// Retrieve the editorService from the service
			// provider.
			this.editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			DynamicEnumeratedValuesAttribute dynamicEnumVals = (DynamicEnumeratedValuesAttribute)context.PropertyDescriptor.Attributes[typeof(DynamicEnumeratedValuesAttribute)];

			if(dynamicEnumVals != null)
			{
				// Assumes the grid object is a PropertyTable that is also a PropertyBag. Any other
				// instance type throws an InvalidCastException here.
				IDataStructureObject dataObject = ((PropertyBag)(PropertyTable)context.Instance).Owner;

				this.listBox.Items.AddRange(dynamicEnumVals.GetValues(dataObject));
			}


			// Assign the UIElement to the dropdown.
			// DropDownControl() displays the editor.
			this.editorService.DropDownControl(this.listBox);
 
			if(this.listBox.SelectedItem != null)
			{
				// The selected text is returned as is, so picking the leading empty item sets the
				// property to an empty string rather than leaving it unchanged.
				return this.listBox.SelectedItem.ToString();
			}

			return base.EditValue(context, provider, value);
		}
	
	}

	#endregion
}
