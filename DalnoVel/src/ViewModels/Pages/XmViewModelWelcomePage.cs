/*
 * Welcome page whose greeting, colors, banner and icon follow the local hour, split into morning,
 * afternoon and evening bands.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DalnoVel.Commands;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVel.Utils;

namespace DalnoVel.ViewModels.Pages
{
    class XmViewModelWelcomePage : XmViewModelPageBase
    {
        /// <summary>
        /// Shared by all instances; the morning brushes come from application resources instead.
        /// </summary>
        private static readonly Brush EveningColorSalut = new SolidColorBrush(Colors.White);
        private static readonly Brush AfternoonColorSalut = new SolidColorBrush(Colors.Aqua);

        private static readonly Brush EveningColorWelcome = new SolidColorBrush(Colors.White);
        private static readonly Brush AfternoonColorWelcome = new SolidColorBrush(Colors.DarkCyan);

        public Brush SalutationColor
        {
            get
            {
                // hour > 18 makes 19 to 23 evening, 13 to 18 afternoon and 0 to 12 morning; at
                // 18:45 the hour is 18, giving the afternoon brush.
                int hour = DateTime.Now.Hour;
                if (hour > 18)
                    return EveningColorSalut;
                if (hour > 12)
                    return AfternoonColorSalut;
                else
                    return (Brush)Application.Current.FindResource("MorningColorSalut");
            }
        }
        public Brush WelcomeColor
        {
            get
            {
                int hour = DateTime.Now.Hour;
                if (hour > 18)
                    return EveningColorWelcome;
                if (hour > 12)
                    return AfternoonColorWelcome;
                else
                    return (Brush)Application.Current.FindResource("MorningColorWelcome");
            }
        }
        public string SalutationText
        {
            get
            {
                int hour = DateTime.Now.Hour;
                // Same hour bands as the colors; the user name from Utils follows the comma and
                // space.
                string salut = (hour > 18) ? "Good evening, " : ((hour > 12) ? "Good afternoon, " : "Good morning, ");
                return salut + Utils.Utils.GetUserName();
            }
        }
        public string SalutationImage
        {
            get
            {
                // Each getter reads the clock on its own and raises no change notice, so values
                // reflect the time at which a binding reads them.
                int hour = DateTime.Now.Hour;
                return (hour > 18) ? "/Assets/header-bannerE.jpg" : ((hour > 12) ? "/Assets/header-bannerA.jpg" : "/Assets/header-bannerM.jpg");
            }
        }
        public string SalutationIcon
        {
            get
            {
                int hour = DateTime.Now.Hour;
                return (hour > 18) ? "/Assets/cloud-iconE.png" : ((hour > 12) ? "/Assets/cloud-iconA.png" : "/Assets/cloud-iconM.png");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public XmViewModelWelcomePage()
        {
            HelpPageIndex = 0;
        }
        internal override bool IsPageValid()
        {
            // This page never reports itself invalid.
            return true;
        }

        public override string DisplayName
        {
            get { return "Hello"; }
        }
    }
}
