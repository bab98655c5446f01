/*
 * Describes one page of the options window: its list caption, the view type to build, the
 * constructor arguments and whether to show a header.
 */
using System.Windows;

namespace Thorlabs.WPF.SharedLibrary.Option
{
    public class OptionModel
    {
        private FrameworkElement _view;

        /// <summary>
        ///  Option窗口左侧项的字符串
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        ///  右侧使用UserControl类型，由于必须反射构造对象，所以传Type
        /// </summary>
        public System.Type ViewType { get; set; }

        /// <summary>
        /// 反射构造指定Usercontrol的参数
        /// </summary>
        public object [] Params { get; set; }

        /// <summary>
        /// 是否展示heder
        /// </summary>
        public bool ShowTitle { get; set; }

        public OptionModel()
        {
            // The header is shown unless it is turned off.
            ShowTitle = true;
        }

        public FrameworkElement View
        {
            get
            {
                // The view is built on first read and cached. Params picks the constructor by its
                // arguments, and a type that is not a FrameworkElement yields null, so the next
                // read tries again.
                if (this._view == null)
                {
                    if (Params == null)
                    {
                        this._view = System.Activator.CreateInstance(ViewType) as FrameworkElement;
                    }
                    else
                    {
                        this._view = System.Activator.CreateInstance(ViewType, Params) as FrameworkElement;
                    }
                }
                return this._view;
            }
            set
            {
                this._view = value;
            }
        }
    }
}
