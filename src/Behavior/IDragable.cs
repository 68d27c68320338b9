using System;
using System.Windows;

namespace WelvaTo.Behavior
{
    /// <summary>
    /// An item that can be dragged; DataType names the kind of data it carries.
    /// </summary>
    public interface IDragable
    {
        Type DataType { get; }

        void Remove(object data);
    }

    /// <summary>
    /// A target that takes dragged data of its DataType, at an index of its list or at a position.
    /// </summary>
    public interface IDropable
    {
        Type DataType { get; }

        void Drop(object data, int index);

        void DropTo(object data, Point position);
    }
}
