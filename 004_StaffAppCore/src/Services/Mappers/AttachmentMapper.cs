/*
 * Converts contract attachments into store Attachment objects with a one-to-one field copy, lazily
 * and in source order. PlanningMapper uses it both for planning-level documents and for
 * attachments that belong to individual assigned resources.
 */
namespace StaffApp.Core.Services.Mappers
{
    using Store;
    using System.Collections.Generic;

    public static class AttachmentMapper
    {
        public static IEnumerable<Attachment> MapToStore(this IEnumerable<Contract.Attachment> attachmentContracts)
        {
            if (attachmentContracts == null)
            {
                // Once the result is enumerated, a null source yields an empty sequence instead of
                // throwing.
                yield break;
            }

            foreach (var attachmentContract in attachmentContracts)
            {
                yield return new Attachment
                {
                    Url = attachmentContract.Url,
                    ResourceType = attachmentContract.ResourceType,
                    Id = attachmentContract.Id,
                    Filename = attachmentContract.Filename,
                    PlanningGuid = attachmentContract.PlanningGuid,
                    PlanningId = attachmentContract.PlanningId,
                    ReferenceGuid = attachmentContract.ReferenceGuid,
                    ResourceGuid = attachmentContract.ResourceGuid
                };
            }
        }
    }
}
