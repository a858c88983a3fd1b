/*
 * Holds application-wide state: ActiveDevelopmentInfo and UserEmail are set through the base
 * SetProperty, while RootDevelopmentInfo and PlotsUpdated are plain public fields.
 */
using System;
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.ViewModels
{
    public class ApplicationViewModel : ViewModel<ApplicationViewModel>
    {
        public RootDevelopmentInfo RootDevelopmentInfo;
        /// <summary>
        /// As a public Action field, any holder can invoke it or replace it by assignment.
        /// </summary>
        public Action PlotsUpdated;

        private DevelopmentInfo _activeDevelopmentInfo;
        public DevelopmentInfo ActiveDevelopmentInfo
        {
            get => _activeDevelopmentInfo;
            set => SetProperty(ref _activeDevelopmentInfo, value);
        }

        private string _userEmail;
        public string UserEmail
        {
            get => _userEmail;
            set => SetProperty(ref _userEmail, value);
        }
    }
}
