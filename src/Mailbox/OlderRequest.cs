/*
 * Fetches the next page of older received messages for a category and folds it into the known
 * batch. The page starts after the last known entry and asks for 15 messages.
 */
namespace Mailbox
{
    public class OlderRequest : BaseRequest
    {
        public OlderRequest(Category category, Batch knownBatch)
            : base(category, knownBatch)
        {
        }

        public override void Send()
        {
            MailboxMessages.ListWithBodySerialized(
                "received",
                category.store,
                knownBatch.last,
                15,
                ref serializationId,
                OnSuccessResponse,
                OnErrorResponse);
        }

        private void OnSuccessResponse(NetMsg.Response response)
        {
            BatchEphemeral newest = ParseResponse(response);

            // An empty batch is replaced outright. Otherwise the new page is merged onto its tail.
            if (knownBatch.IsEmpty)
            {
                ReplaceKnown(newest, false);
            }
            else
            {
                knownBatch.MergeTail(newest);
            }

            // A reply whose count is not the requested 15 marks this category as at the bottom
            // through the batch manager.
            if (newest.count != 15)
            {
                Mailbox mm = Account.Instance.mailbox;

                mm.batchManager.SetCategoryAtBottom(category);
            }

            OnComplete();
        }
    }

    

    }
