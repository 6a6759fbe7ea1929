/*
 * Runs one request while a splash window is shown. When the view's loaded event fires, WorkAsync
 * sends the stored request parameters through ICommService, stores the returned CommResult in
 * Result and then closes the window. While the call is in progress, IsAsyncWorking is true and
 * OnWindowClosing cancels every close attempt, so the window stays open until the exchange has
 * finished and Result has been set. A null setting or function is rejected in the constructor.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using ModbusProtocolMessenger.Models;
using ModbusProtocolMessenger.Services;

namespace ModbusProtocolMessenger.ViewModels
{
    class CommSplashViewModel : Screen
    {
        private readonly ICommService _commService;
        public ICommSetting CommSetting { get; }
        public ModbusFunction ModbusFunction { get; }
        public byte SlaveAddress { get; }
        public ushort StartAddress { get; }
        public ushort NumberOfPoints { get; }
        public byte[] SendData { get; }

        public bool IsAsyncWorking { get; private set; }
        public CommResult Result { get; private set; }
        
        public CommSplashViewModel(ICommService commService, ICommSetting commSetting, ModbusFunction modbusFunction, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData)
        {
            _commService = commService;
            CommSetting = commSetting ?? throw new ArgumentNullException(nameof(commSetting));
            ModbusFunction = modbusFunction ?? throw new ArgumentNullException(nameof(modbusFunction));
            SlaveAddress = slaveAddress;
            StartAddress = startAddress;
            NumberOfPoints = numberOfPoints;
            SendData = sendData;
        }

        private async void WorkAsync()
        {
            // The flag stops a repeated loaded event from starting a second exchange while one is
            // running.
            if (!IsAsyncWorking)
            {
                IsAsyncWorking = true;

                Result = await _commService.CommunicateAsync(CommSetting, ModbusFunction, SlaveAddress, StartAddress, NumberOfPoints, SendData);

                // The flag is cleared before TryCloseAsync, because OnWindowClosing would
                // otherwise cancel this close.
                IsAsyncWorking = false;
                await TryCloseAsync();
            }
        }

        public void OnWindowLoaded()
        {
            WorkAsync();
        }

        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = IsAsyncWorking;
        }
    }
}
