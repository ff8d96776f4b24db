using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuItem - Contains an item from the menu bar 
    /// </summary>
    /// <remarks>Contains the item from the menu bar </remarks>
    [Serializable()]
    [DataContract(IsReference = true)]
    public class SOLRITRAMenuItem : SOLRITRAMenuBase
    {
        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <remarks>Constructor of the class</remarks>
        public SOLRITRAMenuItem()
        {
            Style = SOLRITRAMenuItemStyle.Default;
            BeginGroup = false;
            Enabled = true;
        }

        /// <summary>
        /// Name of the associated action  when the action mode is Action
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string ActionName
        {
            get; set;
        }

        /// <summary>
        /// Name of the parameters to be passed to the specified action
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string ActionParameters
        {
            get; set;
        }

        /// <summary>
        /// Enumerated defining the context of the action.
        /// </summary>
        /// <remarks>Defines the way the actions will be treated ex: ActionOnly - Default, Action - Normal actions, ResetLayout - Set default layout, EditLayout - Edit the current layout, DesisgnLayout - Design the layout </remarks>
        [DataMember()]
        [DefaultValue(SOLRITRAMenuActionMode.Default)]
        public SOLRITRAMenuActionMode ActionMode
        {
            get; set;
        }

        /// <summary>
        /// Indicates if the item is enabled to be used or shown.
        /// </summary>
        [DataMember()]
        [DefaultValue((bool)true)]
        public bool Enabled
        {
            get; set;
        }

        /// <summary>
        /// Indicates the text of the hint when iten is selected.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        [Localizable(true)]
        public string Hint
        {
            get; set;
        }

        /// <summary>
        /// Indicates the style of the item on the bar.
        /// </summary>
        /// <remarks>Indicates the style of the item on the bar, eg: DropDown, SplitButton, Default</remarks>
        [DataMember()]
        [DefaultValue(SOLRITRAMenuItemStyle.Default)]
        public SOLRITRAMenuItemStyle Style
        {
            get; set;
        }

        /// <summary>
        /// Indicates the Position of the Large Image Icon.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public int LargeImageIndex
        {
            get; set;
        }

        /// <summary>
        /// Indicates the Position of the Small Image Icon.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public int SmallImageIndex
        {
            get; set;
        }

        /// <summary>
        /// IndItemSizeicates the Size of the Item.
        /// </summary>
        /// <remarks>Large (Default), Small</remarks>
        [DataMember()]
        [DefaultValue((string)null)]
        public int Size
        {
            get; set;
        }

        /// <summary>
        /// Indicates if is the beginning of a group.
        /// </summary>
        /// <remarks></remarks>
        [DataMember()]
        [DefaultValue((bool)false)]
        public bool BeginGroup
        {
            get; set;
        }

        /// <summary>
        /// Shortcut choiced to show and to call the item execution
        /// </summary>
        /// <remarks></remarks>
        [DataMember()]
        [DefaultValue((string)null)]
        public string ItemShortcut
        {
            get; set;
        }

        /// <summary>
        /// Header of the group when is in submenu
        /// </summary>
        /// <remarks></remarks>
        [DataMember()]
        [DefaultValue((string)null)]
        public string BeginHeader
        {
            get; set;
        }

        /// <summary>
        /// References the collection of menu itens.
        /// </summary>
        /// <remarks>References a collection of just one element</remarks>
        [DataMember()]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SOLRITRAMenuItemCollection Items
        {
            get
            {
                if (_items == null)
                    _items = new SOLRITRAMenuItemCollection(this, "Items");
                return _items;
            }
            private set { _items = value; }
        }
        private SOLRITRAMenuItemCollection _items = null;
    }
}
