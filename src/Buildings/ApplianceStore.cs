namespace Buildings
{
    /// <summary>
    /// The appliance store screen, opened from the SocketCity square (BuildingType.Appliances).
    /// </summary>
    public class ApplianceStore : Building
    {
        private void Start()
        {
            _exitButton.onClick.AddListener(Exit);
            base.Start();
        }

        public override void ToggleTutorial(bool isEnabling)
        {
        }
    }
}
