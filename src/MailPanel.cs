/*
 * Top-level mail popup that lists every mailbox category. OnEnter subscribes to the mailbox
 * count-change event and fills the list, and each change rebuilds the list source so that unread
 * counts and enabled states refresh. OnExit unsubscribes and clears the list; the two must stay
 * paired, or a closed panel would keep rebuilding its list.
 */
using TMPro;
using VirtualList;

public class MailPanel : UIPanel
{
    public AbstractVirtualList     categoryList;
    public TextMeshProUGUI         headerTitleTxt;

    private const int INITIAL_BATCH_SIZE = 15;

    public override UIConfig.LayerNames Layer
    {
        get { return UIConfig.LayerNames.Popup; }
    }

    public void Start()
    {
        EscapeButton.onClick.AddListener(Close);
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        headerTitleTxt.text = LanguageManager.Get("MailPanelHeaderTitleTxt");

        // subscribe + initial population
        Account.Instance.mailbox.OnCountChanges += SetListSource;
        SetListSource();
    }

    protected override void OnExit()
    {
        base.OnExit();

        Account.Instance.mailbox.OnCountChanges -= SetListSource;

        if (categoryList != null)
            categoryList.Clear();
    }

    private void SetListSource()
    {
        categoryList.SetSource(
            new SimpleSource<Mailbox.Category, MailCategoryItemPrefab>(
                Account.Instance.mailbox.categories));
    }
}
