/*
 * Turns one Category into a tree node whose children depend on the category's type. Events, PLC
 * items and configuration items each get one child per entry of the matching list, and components
 * get one child per entry of Components. A Controls category always gets the same three children
 * and reads none of the category's lists. Every child is given this node as its second constructor
 * argument.
 */
using WAIASDCSUIManager;

namespace WelvaTo.ViewModels
{
    /// <summary>
    /// A category of the layout's element tree; its children are the entries of its Category,
    /// loaded when it is first expanded.
    /// </summary>
    public class CategoryViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// The category must not be null, because its name is read right away and a null category
        /// throws NullReferenceException here.
        /// </summary>
        public CategoryViewModel(Category category)
            : base(null, true)
        {
            CurrentCategory = category;
            // This assignment runs only once, while CategoryName below reads the category on every
            // get, so CategoryName also shows a later rename of the category.
            Name = category.CategoryName;
        }

        public Category CurrentCategory { get; private set; }

        public string CategoryName
        {
            get { return CurrentCategory.CategoryName; }
        }

        /// <summary>
        /// Children is never cleared here, so a second call without a clear adds every child again.
        /// A type with no case leaves the node without children. An empty list also leaves it
        /// without children. A null list throws NullReferenceException when its foreach starts.
        /// </summary>
        protected override void LoadChildren()
        {
            switch (CurrentCategory.CategoryType)
            {
                case ElementType.Events:
                    foreach (var ev in CurrentCategory.Events)
                    {
                        Children.Add(new EventViewModel(ev, this));
                    }
                    break;
                case ElementType.PlcItems:
                    foreach (var item in CurrentCategory.PlcItems)
                    {
                        Children.Add(new PlcItemViewModel(item, this));
                    }
                    break;
                case ElementType.CfgItems:
                    foreach (var item in CurrentCategory.CfgItems)
                    {
                        Children.Add(new CfgItemViewModel(item, this));
                    }
                    break;
                // These three children come from no entry of the category: each is built from this
                // parent alone, so every Controls node shows the same set.
                case ElementType.Controls:
                    Children.Add(new LabelViewModel(this));
                    Children.Add(new ImageViewModel(this));
                    Children.Add(new FrameViewModel(this));
                    break;
                case ElementType.Components:
                    foreach (var name in CurrentCategory.Components)
                    {
                        Children.Add(new ComponentViewModel(name, this));
                    }
                    break;
            }
        }
    }
}
