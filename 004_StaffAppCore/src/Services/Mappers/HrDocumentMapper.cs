/*
 * Copies contract HR documents into store HrDocument objects on enumeration. It keeps Url and
 * DocumentType, moves FileName into Filename, and turns a null source into an empty sequence
 * rather than an exception.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    public static class HrDocumentMapper
    {
        public static IEnumerable<Store.HrDocument> MapToStore(this IEnumerable<Contract.HrDocument> hrDocumentContracts)
        {
            if (hrDocumentContracts == null)
            {
                yield break;
            }

            foreach (var hrDocumentContract in hrDocumentContracts)
            {
                yield return new Store.HrDocument()
                {
                    Url = hrDocumentContract.Url,
                    DocumentType = hrDocumentContract.DocumentType,
                    Filename = hrDocumentContract.FileName
                };
            }
        }
    }
}
