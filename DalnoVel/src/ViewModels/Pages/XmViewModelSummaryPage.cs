/*
 * Summary page that lets the user go on to the calibration-type page or back to the welcome page,
 * with a subtitle that reports a save when the previous page saved the map.
 */
using System;
using System.Windows;
using DalnoVel.ViewModels.Pages.Base;
using System.Windows.Input;
using System.ComponentModel;
using DalnoVel.Commands;

namespace DalnoVel.ViewModels.Pages
{
    sealed class XmViewModelSummaryPage : XmViewModelPageBase
    {
        public bool RButton1 { get; set; }
        public bool RButton2 { get; set; }

        public XmViewModelSummaryPage()
        {
            RButton1 = true;
            NextPage = Globals.PageIndexes.CalibTypePageIndex;
            // Auto-properties raise nothing themselves, so the initial selection is announced
            // explicitly.
            OnPropertyChanged("RButton1");

            Progress = 90;
        }

        public ICommand ChooseProcessCommand
        {
            get
            {
                return new XmRelayCommand(OnChooseProcess);
            }
        }
        private void OnChooseProcess(object obj)
        {
            // If both flags are true RButton2 wins, being checked last; if neither is, NextPage
            // keeps its value.
            if (RButton1)
                NextPage = Globals.PageIndexes.CalibTypePageIndex;
            if (RButton2)
                NextPage = Globals.PageIndexes.WelcomePageIndex;
        }

        public override void Update()
        {
            base.Update();

            bool isFromSendType = false;
            // Arriving from the send-back type page without a saved map still shows the plain
            // summary.
            if ((PreviousPage == Globals.PageIndexes.SendBackTypePageIndex) && m_mapSaved)
            {
                isFromSendType = true;
            }

            // The subtitle says saved when the send-back type page saved the map.
            Subtitle = (string)Application.Current.Resources[isFromSendType ? "SaveSuccess" : "Summary"];
        }

        internal override bool IsPageValid()
        {
            // This page never reports itself invalid.
            return true;
        }

        public override string DisplayName
        {
            get { return "Summary"; }
        }
    }
}
