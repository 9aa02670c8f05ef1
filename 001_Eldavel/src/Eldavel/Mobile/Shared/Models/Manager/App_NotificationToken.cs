/*
 * Stores a notification token with its creation time and the device's OS, version and name, keyed
 * by an auto-increment Id.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.Manager
{
    public class App_NotificationToken
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Token { get; set; }
        public DateTime CreatedDatetime { get; set; }
        public string DeviceOs { get; set; }        
        public string DeviceVersion { get; set; }        
        public string DeviceName { get; set; }
    }
}
