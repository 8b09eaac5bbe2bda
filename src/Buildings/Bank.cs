/*
 * Runs the bank menu, where a player deposits, withdraws, takes or repays a loan and pays rent.
 * Awake caches each button's label and its original colours, Start wires the clicks, and Reload
 * works out the loan offer and repaints balances, debt, button colours and the rent envelope. Each
 * click handler clamps its amount, asks EventManager to apply the action, and passes the result to
 * a shared handler that reloads on success or picks a refusal message. The Online methods replay
 * an action from the network: they apply it with the given time cost only when successful, run the
 * same handler, flash the matching button and then call NetworkManager.FinishedAction.
 */
using System.Linq;
using Events;
using I2.Loc;
using Inputs;
using Level;
using Network;
using Players;
using TMPro;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    public class Bank : WorkBuilding
    {
        /// <summary>
        /// Start and Reload use indexes 0 to 2 as the 100, 500 and "everything" buttons, so this
        /// array and the withdraw and pay-loan arrays each need at least three entries.
        /// </summary>
        [SerializeField] private BuildingButton.BankButton[] _depositButtons = null;
        [SerializeField] private BuildingButton.BankButton[] _withdrawButtons = null;
        [SerializeField] private BuildingButton.BankButton _loanButton = null;
        [SerializeField] private BuildingButton.BankButton[] _payLoanButtons = null;
        [SerializeField] private RentEnvelope _rentEnvelope = default;
        [SerializeField] private Button _seeBrokerButton = default;
        /// <summary>
        /// Set only to "$0" after rent is paid; nothing else in this class writes it.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _currentRentValue = null;
        [SerializeField] private TextMeshProUGUI _balanceValue = null;
        [SerializeField] private TextMeshProUGUI _debtValue = null;
        [SerializeField] private Image _balanceImage = null;
        [SerializeField] private Image _debtImage = null;
        /// <summary>
        /// Picked by amount as Ceil(amount / 500) clamped to the last index, so at least one sprite
        /// is required.
        /// </summary>
        [SerializeField] private Sprite[] _moneySprites = null;
        
        public RentEnvelope GetRentEnvelope => _rentEnvelope;

        /// <summary>
        /// Caps the bank balance after a deposit and the wallet after a withdrawal.
        /// </summary>
        public const int MaxDeposit = 99999;
        
        private TextMeshProUGUI[] _depositButtonTexts;
        private ColorBlock[] _depositButtonColorBlocks;
        private TextMeshProUGUI[] _withdrawButtonTexts;
        private ColorBlock[] _withdrawButtonColorBlocks;
        private TextMeshProUGUI _loanButtonText;
        private ColorBlock _loanButtonColorBlock;
        private TextMeshProUGUI[] _payLoanButtonTexts;
        private ColorBlock[] _payLoanButtonColorBlocks;
        /// <summary>
        /// Grey colours for actions that are unavailable; Reload swaps only the colours, so the
        /// buttons stay clickable.
        /// </summary>
        private ColorBlock _buttonOffColorBlock;
        private int _maxLoan;
        private int _loanDivider;
        /// <summary>
        /// Current loan offer from Reload; 0 means no loan is offered.
        /// </summary>
        private int _loanValue;
        
        private void Awake()
        {
            // Finds the BuildingManager and the talk bubble text, which later methods use.
            base.Awake();

            _buttonOffColorBlock = new ColorBlock
            {
                normalColor = new Color(0.84f, 0.84f, 0.84f, 1),
                highlightedColor = new Color(0.77f, 0.77f, 0.77f, 1),
                selectedColor = new Color(0.77f, 0.77f, 0.77f, 1),
                pressedColor = new Color(0.5f, 0.5f, 0.5f, 1),
                colorMultiplier = 1
            };

            // The label and colour caches line up index for index with the button arrays.
            _depositButtonTexts = new TextMeshProUGUI[_depositButtons.Length];
            _withdrawButtonTexts = new TextMeshProUGUI[_withdrawButtons.Length];
            _payLoanButtonTexts = new TextMeshProUGUI[_payLoanButtons.Length];
            
            _depositButtonColorBlocks = new ColorBlock[_depositButtons.Length];
            _withdrawButtonColorBlocks = new ColorBlock[_withdrawButtons.Length];
            _payLoanButtonColorBlocks = new ColorBlock[_payLoanButtons.Length];
            
            for (int i = 0; i < _depositButtons.Length; i++)
            {
                _depositButtonTexts[i] = _depositButtons[i].GetComponentInChildren<TextMeshProUGUI>();
                _depositButtonColorBlocks[i] = _depositButtons[i].Button.colors;
            }

            // The text array has the same length as the button array, so this covers every
            // withdraw button.
            for (int i = 0; i < _withdrawButtonTexts.Length; i++)
            {
                _withdrawButtonTexts[i] = _withdrawButtons[i].GetComponentInChildren<TextMeshProUGUI>();
                _withdrawButtonColorBlocks[i] = _withdrawButtons[i].Button.colors;
            }

            for (int i = 0; i < _payLoanButtonTexts.Length; i++)
            {
                _payLoanButtonTexts[i] = _payLoanButtons[i].GetComponentInChildren<TextMeshProUGUI>();
                _payLoanButtonColorBlocks[i] = _payLoanButtons[i].Button.colors;
            }

            _loanButtonText = _loanButton.GetComponentInChildren<TextMeshProUGUI>();
            _loanButtonColorBlock = _loanButton.Button.colors;
        }

        private void Start ()
        {
            // base.Start runs OnEnter and so the first Reload, before any listener below is added.
            base.Start();

            // The broker button leaves the bank for the Investments menu and reports the switch
            // through OnSwitchBuildingClicked.
            _seeBrokerButton.onClick.AddListener(() => OnSwitchBuildingClicked(Types.BuildingType.Investments));
            
            _exitButton.onClick.AddListener(Exit);
            _rentEnvelope.PayRentButton.onClick.AddListener(OnPayRentButtonClicked);

            // Deposit Funds
            _depositButtons[0].Button.onClick.AddListener(() => OnDepositClicked(100));
            _depositButtons[1].Button.onClick.AddListener(() => OnDepositClicked(500));
            // The lambda reads Funds at click time, so "deposit all" uses the wallet as it is
            // then.
            _depositButtons[2].Button.onClick.AddListener(() => OnDepositClicked(_player.Wallet.Funds));
            
            // Withdraw Funds
            _withdrawButtons[0].Button.onClick.AddListener(() => OnWithdrawClicked(100));
            _withdrawButtons[1].Button.onClick.AddListener(() => OnWithdrawClicked(500));
            // Reads the balance at click time for "withdraw all".
            _withdrawButtons[2].Button.onClick.AddListener(() => OnWithdrawClicked(_player.BankDeposit));
            
            // Get Loan
            _loanButton.Button.onClick.AddListener(OnGetLoanClicked);
            
            // Pay Loan
            _payLoanButtons[0].Button.onClick.AddListener(() => OnPayLoanClicked(100));
            _payLoanButtons[1].Button.onClick.AddListener(() => OnPayLoanClicked(500));
            // Reads the debt at click time; OnPayLoanClicked clamps it again.
            _payLoanButtons[2].Button.onClick.AddListener(() => OnPayLoanClicked(_player.LoanDept));
        }

        /// <summary>
        /// Refreshes every figure each time the bank is entered.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            Reload();
        }

        private void Reload()
        {
            // Humans always get the computed credit score.
            if (_player.IsHuman)
            {
                _loanValue = CalculateCreditScore();
            }
            else
            {
                // An AI may have a loan amount set by AiDirector; it is used once and reset to -1,
                // so the next Reload falls back to the credit score.
                if (AI.AiDirector.Instance.LoanValue > 0)
                {
                    _loanValue = AI.AiDirector.Instance.LoanValue;
                    AI.AiDirector.Instance.LoanValue = -1;
                }
                else
                {
                    _loanValue = CalculateCreditScore();
                }
            }
            
            // Example: a balance of 1200 gives Ceil(2.4) = 3 and uses sprite 3 if it exists,
            // otherwise the last one; a balance of 0 uses sprite 0.
            var balanceImageValue = Mathf.Clamp(Mathf.Ceil(_player.BankDeposit / 500f), 0, _moneySprites.Length - 1);
            _balanceImage.sprite = _moneySprites[(int)balanceImageValue];
            
            var debtImageValue = Mathf.Clamp(Mathf.Ceil(_player.LoanDept / 500f), 0, _moneySprites.Length - 1);
            _debtImage.sprite = _moneySprites[(int)debtImageValue];

            // A zero balance or debt shows an empty label instead of "$0".
            _balanceValue.text = _player.BankDeposit == 0 ? "" : "$" + _player.BankDeposit;
            _debtValue.text = (_player.LoanDept == 0 ? "" :  "$" + _player.LoanDept);
            
            // Toggle Deposit Buttons
            _depositButtons[0].Button.colors = _player.Wallet.Funds == 0 ? _buttonOffColorBlock : _depositButtonColorBlocks[0];
            _depositButtons[1].Button.colors = _player.Wallet.Funds == 0 ? _buttonOffColorBlock : _depositButtonColorBlocks[1];
            _depositButtons[2].Button.colors = _player.Wallet.Funds == 0 ? _buttonOffColorBlock : _depositButtonColorBlocks[2];
            
            // Toggle Withdraw Buttons
            _withdrawButtons[0].Button.colors = _player.BankDeposit == 0 ? _buttonOffColorBlock : _withdrawButtonColorBlocks[0];
            _withdrawButtons[1].Button.colors = _player.BankDeposit == 0 ? _buttonOffColorBlock : _withdrawButtonColorBlocks[1];
            _withdrawButtons[2].Button.colors = _player.BankDeposit == 0 ? _buttonOffColorBlock : _withdrawButtonColorBlocks[2];

            // Toggle Loan button
            _loanButtonText.text = "$" + _loanValue;
            _loanButton.Button.colors = _loanValue == 0 ? _buttonOffColorBlock : _loanButtonColorBlock;
            
            // Toggle PayLoan Buttons
            _payLoanButtons[0].Button.colors = _player.Wallet.Funds < 100 || _player.LoanDept == 0 ? _buttonOffColorBlock : _payLoanButtonColorBlocks[0];
            _payLoanButtons[1].Button.colors = _player.Wallet.Funds < 500 || _player.LoanDept == 0 ? _buttonOffColorBlock : _payLoanButtonColorBlocks[1];
            _payLoanButtons[2].Button.colors = _player.Wallet.Funds < _player.LoanDept || _player.LoanDept == 0 ? _buttonOffColorBlock : _payLoanButtonColorBlocks[2];

            // Toggle envelope display
            if (!TutorialManager.IsShowingTutorial)
            {
                _rentEnvelope.SetEnvelopeStatus(_player.Rent.IsDue(), _player.Rent.DueRent, _player.Rent.OwedRent);
            }
        }

        /// <summary>
        /// Returns the loan offer: 0 with any existing debt; otherwise it comes from net worth,
        /// which is funds plus deposit minus owed and due rent.
        /// </summary>
        private int CalculateCreditScore()
        {
            if (_player.LoanDept > 0) return 0;
            
            var currentRent = _player.Rent.OwedRent + _player.Rent.DueRent;
            var worth = _player.Wallet.Funds + _player.BankDeposit - currentRent;
            // Low or negative worth still qualifies when salary × 128 exceeds 1700 (salary 14
            // gives 1792), and worth is then treated as 1000; otherwise no loan.
            if (worth < 500)
            {
               if (_player.CurrentJob.Salary * 128 > 1700)
               {
                   worth = 1000;
               }
               else
               {
                   return 0;
               }
            }
            // Integer division gives 100 per full 300 of worth: worth 1000 gives 3 × 100 = 300,
            // and the result is 400.
            worth = (worth / 300) * 100;
            // Worth 7000 gives 2300 + 100 = 2400; worth 7200 or more reaches the 2500 cap.
            return Mathf.Min(worth + 100, 2500);
        }
        
        /// <summary>
        /// Work may change money, so the display is rebuilt after it.
        /// </summary>
        protected override void Work(bool successful, Types.GameEventType eventType)
        {
            base.Work(successful, eventType);
            Reload();
        }

        private void OnDepositClicked(int value)
        {
            // Never deposits more than the wallet holds.
            value = value > _player.Wallet.Funds ? _player.Wallet.Funds : value;

            var expectedDeposit = _player.BankDeposit + value;
            // Trims the deposit so the balance stops at MaxDeposit: a balance of 99800 and a 500
            // click give 500 − 301 = 199. At the cap the value becomes 0, and the event is still
            // sent.
            if (expectedDeposit > MaxDeposit)
            {
                value -= expectedDeposit - MaxDeposit;
            }
            
            var gameEvent = Events.EventManager.Instance.PlayerBankDeposit(value);
            Deposit(gameEvent.Successful, gameEvent.Type);
        }

        /// <summary>
        /// Shared by local and online deposits; success repaints through Reload, and failure shows
        /// a message chosen by event type.
        /// </summary>
        private void Deposit(bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                Reload();
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "deposit"));
            }
            else
            {
                TriggerTalkAnimation();
                if (eventType == Types.GameEventType.NotEnoughTime)
                {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                }
                else if (eventType == Types.GameEventType.NotEnoughFunds)
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "cant_deposit"));
                }
                else
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "no"));
                }
            }
        }
        
        public void DepositOnline(int amount, int timeCost, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                EventManager.Instance.PlayerBankDeposit(amount, timeCost);
            }

            Deposit(successful, eventType);
            // Amounts other than 100 and 500 map to the "deposit all" button.
            GetBankAccountButton(amount, true).ButtonEffects.TriggerClickEffect();


            NetworkManager.Instance.FinishedAction();
        }

        private void OnWithdrawClicked(int value)
        {
            // Never withdraws more than is on deposit.
            value = value > _player.BankDeposit ? _player.BankDeposit : value;

            var expectedWithdrawal = _player.Wallet.Funds + value;
            // Trims the withdrawal so the wallet stops at MaxDeposit: a wallet of 99900 and a 500
            // click give 500 − 401 = 99.
            if (expectedWithdrawal > MaxDeposit)
            {
                value -= expectedWithdrawal - MaxDeposit;
            }
            
            var gameEvent = EventManager.Instance.PlayerBankWithdraw(value);
            Withdraw(gameEvent.Successful, gameEvent.Type);
        }

        /// <summary>
        /// Same pattern as Deposit, with withdraw message keys.
        /// </summary>
        private void Withdraw(bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                Reload();
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "withdraw"));
            }
            else
            {
                TriggerTalkAnimation();
                if (eventType == Types.GameEventType.NotEnoughTime)
                {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                }
                else if (eventType == Types.GameEventType.NotEnoughFunds)
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "cant_withdraw"));
                }
                else
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "no"));
                }
            }
        }
        
        public void WithdrawOnline(int amount, int timeCost, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                EventManager.Instance.PlayerBankWithdraw(amount, timeCost);
            }

            Withdraw(successful, eventType);
            // Finds the withdraw button by amount; any amount other than 100 or 500 flashes the
            // third one.
            GetBankAccountButton(amount, false).ButtonEffects.TriggerClickEffect();

            NetworkManager.Instance.FinishedAction();
        }

        private void OnPayLoanClicked(int value)
        {
            // Only the debt bounds the amount here: a debt of 60 and a 100 click pay 60.
            value = value > _player.LoanDept ? _player.LoanDept : value;
            var gameEvent = EventManager.Instance.PlayerPayingLoan(value);
            PayLoan(gameEvent.Successful, gameEvent.Type);
        }

        private void PayLoan(bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                Reload();
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "pay_loan"));
            }
            else
            {
                TriggerTalkAnimation();
                // DontHaveLoan has its own general message, like NotEnoughTime.
                if (eventType == Types.GameEventType.NotEnoughTime || eventType == Types.GameEventType.DontHaveLoan)
                {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                }
                else if (eventType == Types.GameEventType.NotEnoughFunds)
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "cant_pay_loan"));
                }
                else
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "no"));
                }
            }
        }
        
        public void PayLoanOnline(int amount, int timeCost, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                EventManager.Instance.PlayerPayingLoan(amount, timeCost);
            }
            

            PayLoan(successful, eventType);
            GetBankLoanButton(amount, true).ButtonEffects.TriggerClickEffect();

            NetworkManager.Instance.FinishedAction();
        }

        /// <summary>
        /// The debt is the offer plus 10%, truncated: an offer of 400 is recorded as 440 owed.
        /// </summary>
        private void OnGetLoanClicked()
        {
            var amountWithInterest = (int) (_loanValue * 1.1f);
            var gameEvent = EventManager.Instance.PlayerApplyingForLoan(_loanValue, amountWithInterest);
            GetLoan(gameEvent.Successful, gameEvent.Type);
        }

        private void GetLoan(bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                Reload();
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "take_loan"));
            }
            else
            {
                TriggerTalkAnimation();
                // AlreadyHasLoan and NotEnoughTime use the general messages rather than
                // bank-specific ones.
                if (eventType == Types.GameEventType.NotEnoughTime || eventType == Types.GameEventType.AlreadyHasLoan)
                {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                }
                else if (eventType == Types.GameEventType.NotEnoughFunds)
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "cant_take_loan"));
                }
                else
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "no"));
                }
            }
        }
        
        public void GetLoanOnline(int amount, int amountWithInterest, int timeCost, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                EventManager.Instance.PlayerApplyingForLoan(amount, amountWithInterest, timeCost);
            }
     
            GetLoan(successful, eventType);
            // There is a single loan button, so no lookup by amount is needed.
            _loanButton.ButtonEffects.TriggerClickEffect();

            
            NetworkManager.Instance.FinishedAction();
        }

        private void OnPayRentButtonClicked()
        {
            // Pays only the due part of the rent, not the amount already owed.
            var gameEvent = EventManager.Instance.PlayerPayingRent(_player.Rent.DueRent);
            PayRent(gameEvent.Successful, gameEvent.Type);
        }

        private void PayRent(bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                // The rent state is cleared before Reload, so the envelope is redrawn from the
                // paid state.
                _player.Rent.PayRent();
                _currentRentValue.text = "$0";
                TriggerActionAnimation();
                Reload();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "pay_rent"));
                
                // Moves selection back to the menu's first object, since the pay button sits in
                // the envelope that Reload may hide.
                InputOverlord.Instance.SetSelectedGameObject(_firstSelectedObject);
            }
            else
            {
                TriggerTalkAnimation();
                if (eventType == Types.GameEventType.NotEnoughTime)
                {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                }
                else if (eventType == Types.GameEventType.NotEnoughFunds)
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "cant_pay_rent"));
                }
                else
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "no"));
                }
            }
        }
        
        public void PayRentOnline(int amount, int timeCost, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                Events.EventManager.Instance.PlayerPayingRent(amount, timeCost);
            }

            // Rent has no button lookup; the envelope's button is not flashed.
            PayRent(successful, eventType);
            NetworkManager.Instance.FinishedAction();
        }

        public override void ToggleTutorial(bool isEnabling)
        {
            // Shows a sample open envelope only if neither envelope is showing, so a real bill is
            // not replaced.
            if (isEnabling && !_rentEnvelope.OpenEnvelope.activeInHierarchy && !_rentEnvelope.ClosedEnvelope.activeInHierarchy)
            {
                // Show example
                _rentEnvelope.SetEnvelopeStatus(true, 325, 0);
            }
            else if (!isEnabling)
            {
                // Leaving the tutorial restores the player's real rent state.
                _rentEnvelope.SetEnvelopeStatus(_player.Rent.IsDue(), _player.Rent.DueRent, _player.Rent.OwedRent);
            }

            base.ToggleTutorial(isEnabling);
        }

        /// <summary>
        /// With payLoan false the loan button is returned whatever the amount; otherwise 100 maps
        /// to index 0, 500 to index 1 and anything else to index 2.
        /// </summary>
        public BuildingButton.BankButton GetBankLoanButton(int cashAmount, bool payLoan)
        {
            if (payLoan)
            {
                switch (cashAmount)
                {
                    case 100:
                        return _payLoanButtons[0];
                    case 500:
                        return _payLoanButtons[1];
                    default:
                        return _payLoanButtons[2];
                }
            }
            
            return _loanButton;
        }
        
        /// <summary>
        /// Deposit and withdraw share the mapping 100 → 0, 500 → 1, any other amount → 2.
        /// </summary>
        public BuildingButton.BankButton GetBankAccountButton(int cashAmount, bool deposit)
        {
            if (deposit)
            {
                switch (cashAmount)
                {
                    case 100:
                        return _depositButtons[0];
                    case 500:
                        return _depositButtons[1];
                    default:
                        return _depositButtons[2];
                }
            }
            
            switch (cashAmount)
            {
                case 100:
                    return _withdrawButtons[0];
                case 500:
                    return _withdrawButtons[1];
                default:
                    return _withdrawButtons[2];
            }
        }
        
        /// <summary>
        /// Serializable so its objects and labels are set in the inspector as a field of Bank.
        /// </summary>
        [System.Serializable]
        public class RentEnvelope
        {
            public GameObject OpenEnvelope;
            public GameObject ClosedEnvelope;
            public Button PayRentButton;
            public TextMeshProUGUI DueRentLabel;
            public TextMeshProUGUI OwedRentLabel;

            /// <summary>
            /// At most one envelope is visible: isOpen shows the open one only when something is
            /// due, and otherwise the closed one shows only when rent is owed. For example, isOpen
            /// false with owedValue 0 hides both.
            /// </summary>
            public void SetEnvelopeStatus(bool isOpen, int dueValue, int owedValue)
            {
                if (isOpen)
                {
                    if(dueValue > 0)
                    {
                        DueRentLabel.text = "$" + dueValue;
                        OpenEnvelope.SetActive(true); // First open, then close
                    }
                    else
                    {
                        OpenEnvelope.SetActive(false);
                    }
                    ClosedEnvelope.SetActive(false);
                }
                else
                {
                    if (owedValue > 0)
                    {
                        OwedRentLabel.text = "$" + owedValue;
                        ClosedEnvelope.SetActive(true); // First open, then close
                    }
                    else
                    {
                        ClosedEnvelope.SetActive(false);
                    }
                    OpenEnvelope.SetActive(false);
                }
            }
        }
    }
}
