using System;
using System.Windows.Forms;

internal delegate void ElementChangedHandler(ComponentOwl.BetterListView.BetterListViewElementCollectionBase collection, ElementPropertyKind elementPropertyType, ComponentOwl.BetterListView.BetterListViewElementBase element, object oldValue, System.EventArgs eventArgs);
