using Com.Sage.AllaRix.Reusable.BusinessObjects.Models;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using AllaRix.Reusable.BusinessObjects;
using System;
using System.Globalization;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
	public static class ToDoItemFactory
	{
		/// <summary>
		/// Maps the DTO's type to a builder; Reisebeleg and Spesenbeleg both become receipt items.
		/// The flag assignments after the switch apply to whichever item was built.
		/// </summary>
		public static ToDoItem GetToDoItem(ToDoItemDTO dto)
		{
			ToDoItem toDoItem = null;
			switch (dto.Type)
			{
				case ToDoItemType.Reisebeleg:
					toDoItem = CreateReceiptItem(dto);
					break;
				case ToDoItemType.Spesenbeleg:
					toDoItem = CreateReceiptItem(dto);
					break;
				case ToDoItemType.abwantrag:
					toDoItem = CreateAbsenceItem(dto);
					break;
				case ToDoItemType.Reisebeleg_a:
					toDoItem = CreateTravelProposalItem(dto);
					break;
				case ToDoItemType.ZNGEN:
					toDoItem = CreateTimeItem(dto);
					break;
				case ToDoItemType.Ausreisser:
					toDoItem = CreateApprovalRequiredHoursItem(dto);
					break;
				case ToDoItemType.ZKA1:
					toDoItem = CreateTimeCorrectionItem(dto);
					break;
			}
			// Accept or refuse is offered only when the DTO does not require additional
			// information first.
			toDoItem.IsAcceptOrRefusePossible = !dto.IsAdditionalInfoNeeded;
			toDoItem.IsCommentNeededForAccept = dto.IsCommentNeededForAccept;
			toDoItem.IsCommentNeededForRefuse = dto.IsCommentNeededForRefuse;
			return toDoItem;
		}

		/// <summary>
		/// Builds a receipt item. The deadline is parsed with a fixed "00:00", so it falls at
		/// midnight. A post-it element, when present, is added before AddExpensesDetail is called
		/// with the DTO.
		/// </summary>
		private static ToDoItem CreateReceiptItem(ToDoItemDTO dto)
		{
			var receiptItem = new ReceiptItem()
			{
				Type = dto.Type,
				Surname = dto.Surname,
				FirstName = dto.FirstName,
				RowID = dto.RowID,				
				CreationDate = ParseStringToDate(dto.CreationDate, dto.CreationTime),
				DateFrom = ParseStringToDate(dto.BeginDate, dto.BeginTime),
				DateTo = ParseStringToDate(dto.EndDate, dto.EndTime),
				Deadline = ParseStringToDate(dto.Deadline, "00:00"),
				Purpose = dto.Purpose,
				Destination = dto.Destination,
				CostCentre = dto.CostCenterDescription,
				PeriodAsArray = dto.Period,
				Cost = dto.Cost
			};

			// A null or empty post-it adds no element.
			if (!string.IsNullOrEmpty(dto.PostIt))
			{
				receiptItem.DetailElements.Add(new DetailElement()
				{
					Title = dto.PostIt,
					StackLayoutCreation = StackLayoutCreator.CreatePostitStackLayout
				});
			}

			receiptItem.AddExpensesDetail(dto);

			return receiptItem;
		}

		/// <summary>
		/// Formats tried by ParseStringToDate. The seconds format is needed for the " 23:59:59"
		/// string that an hour of 24 produces.
		/// </summary>
		public static readonly string[] dateFormats = { "dd-MM-yyyy HH:mm:ss", "dd-MM-yyyy HH:mm", "dd-MM-yyyy" };
		
		/// <summary>
		/// Builds an absence item. A begin or end time of five or six characters is combined with
		/// its date. Any other length parses the date alone at midnight, through the default
		/// "00:00".
		/// </summary>
		private static ToDoItem CreateAbsenceItem(ToDoItemDTO dto)
		{
			// A null BeginTime or EndTime counts as no time.
			var dateFrom = dto.BeginTime?.Length == 5 || dto.BeginTime?.Length == 6 ? ParseStringToDate(dto.BeginDate, dto.BeginTime) : ParseStringToDate(dto.BeginDate);
			var dateTo = dto.EndTime?.Length == 5 || dto.EndTime?.Length == 6 ? ParseStringToDate(dto.EndDate, dto.EndTime) : ParseStringToDate(dto.EndDate);

			// Purpose and AbsenceType both take the absence label. Zero hours, sent as "0,00" or
			// "0", are stored as null. The deadline uses the default midnight time.
			var returnItem = new AbsenceItem()
			{
				Type = dto.Type,
				Surname = dto.Surname,
				FirstName = dto.FirstName,
				RowID = dto.RowID,
				CreationDate = ParseStringToDate(dto.CreationDate, dto.CreationTime),
				DateFrom = dateFrom,
				DateTo = dateTo,
				Deadline = ParseStringToDate(dto.Deadline),
				Purpose = dto.AbsenceLabel,
				Destination = dto.Destination,
				CostCentre = dto.CostCenterDescription,
				PeriodAsArray = dto.Period,
				AbsenceType = dto.AbsenceLabel,
				ApprovalState = dto.AprovalState,
				PreCountedDays = dto.Days,
				PreCountedHours = dto.Hours == "0,00" || dto.Hours == "0" ? null : dto.Hours,
				Cost = dto.Cost
			};

			// Each absence detail becomes one DetailElement, and a null list adds none. A subtitle
			// that is null or the literal text "null" becomes empty, which decides the filter at
			// the end of the loop.
			dto.AbsenceDetails?.ForEach((detail) =>
			{
				var detailElement = new DetailElement()
				{
					Title = detail.Title,
					Subtitle = detail.Subtitle == null || detail.Subtitle == "null" ? "" : detail.Subtitle
				};

				// Kind picks the icon and texts; unknown kinds fall back to the remark icon.
				switch (detail.Kind)
				{
					case "Bemerkung":
						detailElement.ImageSource = "Bemerkung.png";
						// The reversed name is compared with UserName by exact string equality, so
						// case and spacing must match too.
						var name = GetNameInCorrectOrder(detail.User);
						// The user string arrives as surname then first name.
						if (SessionHandling.Instance?.LoggedOnUser != null && name.Equals(SessionHandling.Instance.LoggedOnUser.UserName))
						{
							// The user's own remarks get the label with text id 62 in place of the
							// detail title.
							var userRemarkLabel = Language.GetTextById(62, "Meine Bemerkung:");
							detailElement.Title = userRemarkLabel;
						}
						break;
					case "Vertretung":
						detailElement.ImageSource = "Vertretung.png";
						break;
					// Both approval steps share one layout: an info title, an approved-by
					// subtitle, a timestamp line, and a remark line when there is one.
					case "Genehmigung1":
					case "Genehmigung2":
						detailElement.ImageSource = "Genehmigung.png";
						// The timestamp comes from the DTO's CreationDate and Time, not from the
						// detail, so every approval row of one item shows the same date and time.
						var dateCreated = ParseStringToDate(dto.CreationDate, dto.Time);
						var atLabel = Language.GetTextById(63, "am:");
						var atLabel2 = Language.GetTextById(64, "um");
						var approvedByLabel = Language.GetTextById(65, "Genehmigt durch:");
						var approvedInfoLabel = Language.GetTextById(66, "Infos zur Genehmigung");
						var oclockLabel = Language.GetTextById(67, "Uhr");

						var userNameWhoApproved = GetNameInCorrectOrder(detail.User);
						detailElement.Subtitle = approvedByLabel + " " + userNameWhoApproved;
						detailElement.Title = approvedInfoLabel;
						detailElement.ImageSource = "Genehmigung.png";
						detailElement.Subtitle2 = atLabel + " " + DateFormater.GetNumbersOnlyDate(dateCreated) + " " + atLabel2 + " " + DateFormater.GetTime(dateCreated) + " " + oclockLabel;

						if (!string.IsNullOrWhiteSpace(detail.Subtitle))
						{
							var remarkLabel = Language.GetTextById(68, "Bemerkung:");
							detailElement.Subtitle3 = remarkLabel + " " + detail.Subtitle;
						}
						break;
					// Rejections follow the approval layout, with text ids 81 and 82 and the same
					// timestamp taken from the DTO.
					case "Abgelehnt1":
					case "Abgelehnt2":
						detailElement.ImageSource = "Genehmigung.png";
						var dateCreated2 = ParseStringToDate(dto.CreationDate, dto.Time);
						var atLabel3 = Language.GetTextById(63, "am:");
						var atLabel4 = Language.GetTextById(64, "um:");
						var rejectedByLabel = Language.GetTextById(81, "Abgelehnt durch:");
						var rejectedInfoLabel = Language.GetTextById(82, "Infos zur Ablehnung");
						var oclockLabel2 = Language.GetTextById(67, "Uhr");

						var userNameWhoRejected = GetNameInCorrectOrder(detail.User);
						detailElement.Subtitle = rejectedByLabel + " " + userNameWhoRejected;
						detailElement.Title = rejectedInfoLabel;
						detailElement.ImageSource = "Genehmigung.png";
						detailElement.Subtitle2 = atLabel3 + " " + DateFormater.GetNumbersOnlyDate(dateCreated2) + " " + atLabel4 + " " + DateFormater.GetTime(dateCreated2) + " " + oclockLabel2;

						if (!string.IsNullOrWhiteSpace(detail.Subtitle))
						{
							var remarkLabel = Language.GetTextById(68, "Bemerkung:");
							detailElement.Subtitle3 = remarkLabel + " " + detail.Subtitle;
						}
						break;
					// Cancellations show only a title naming the reversed user; the normalized
					// subtitle is kept.
					case "Storno":
						detailElement.ImageSource = "Genehmigung.png";
						var cancelledByLabel = Language.GetTextById(83, "Storniert von");
						var userWhoCancelledName = GetNameInCorrectOrder(detail.User);
						detailElement.Title = cancelledByLabel + " " + userWhoCancelledName;
						break;
					default:
						detailElement.ImageSource = "Bemerkung.png";
						break;
				}

				// Rows with the remark icon (Bemerkung and unknown kinds) are dropped when their
				// subtitle is blank; rows with any other icon are always kept. For example, a
				// "Vertretung" detail with an empty subtitle is added, while a "Bemerkung" detail
				// whose subtitle was "null" is not.
				if (!string.IsNullOrWhiteSpace(detailElement.Subtitle) || !"Bemerkung.png".Equals(detailElement.ImageSource))
				{
					returnItem.DetailElements.Add(detailElement);
				}
			});

			return returnItem;
		}

		/// <summary>
		/// Builds a travel proposal the same way as a receipt item: midnight deadline, optional
		/// post-it element, then AddExpensesDetail.
		/// </summary>
		private static ToDoItem CreateTravelProposalItem(ToDoItemDTO dto)
		{
			var travelProposalItem = new TravelProposalItem()
			{
				Type = dto.Type,
				Surname = dto.Surname,
				FirstName = dto.FirstName,
				RowID = dto.RowID,
				CreationDate = ParseStringToDate(dto.CreationDate, dto.CreationTime),
				DateFrom = ParseStringToDate(dto.BeginDate, dto.BeginTime),
				DateTo = ParseStringToDate(dto.EndDate, dto.EndTime),
				Deadline = ParseStringToDate(dto.Deadline, "00:00"),
				Purpose = dto.Purpose,
				Destination = dto.Destination,
				CostCentre = dto.CostCenterDescription,
				PeriodAsArray = dto.Period,
				Cost = dto.Cost
			};

			if (!string.IsNullOrEmpty(dto.PostIt))
			{
				travelProposalItem.DetailElements.Add(new DetailElement()
				{
					Title = dto.PostIt,
					StackLayoutCreation = StackLayoutCreator.CreatePostitStackLayout
				});
			}

			travelProposalItem.AddExpensesDetail(dto);

			return travelProposalItem;
		}
		
		/// <summary>
		/// Builds a time item; Purpose is not set here. Each time detail becomes a PDF element that
		/// shows the missing-attachment image.
		/// </summary>
		private static ToDoItem CreateTimeItem(ToDoItemDTO dto)
		{
			var returnItem = new TimeItem()
			{
				Type = dto.Type,
				Surname = dto.Surname,
				FirstName = dto.FirstName,
				RowID = dto.RowID,
				CreationDate = ParseStringToDate(dto.CreationDate, dto.CreationTime),
				DateFrom = ParseStringToDate(dto.BeginDate, dto.BeginTime),
				DateTo = ParseStringToDate(dto.EndDate, dto.EndTime),
				Deadline = ParseStringToDate(dto.Deadline, "00:00"),
				Destination = dto.Destination,
				CostCentre = dto.CostCenterDescription,
				PeriodAsArray = dto.Period,
				Cost = dto.Cost
			};

			dto.TimeDetails?.ForEach((detail) =>
			{
				var detailElement = new DetailElement()
				{
					Title = detail.Title,
					Subtitle = detail.Subtitle,
					Type = WebContentType.pdf,
					ImageSource = "Anhangnichtvorhanden.png"
				};

				// A document number other than "0" adds a download URL and switches to the PDF
				// image.
				if ("0" != detail.DocumentNr)
				{
					// The path uses the logged-on user's session, the RowID set in the initializer
					// above, and the document number. A logged-on user must therefore exist
					// whenever a detail has a document.
					detailElement.URL = $"pdf/{SessionHandling.Instance.LoggedOnUser.UserSession}/{returnItem.RowID}/{detail.DocumentNr}/Zeitnachweis/document";
					detailElement.ImageSource = "PDF.png";
				}
				returnItem.DetailElements.Add(detailElement);
			});
			return returnItem;
		}

		/// <summary>
		/// Builds an hour-approval item from the first DetailInfos entry only. Line two is kept as
		/// date text rather than parsed.
		/// </summary>
		private static ToDoItem CreateApprovalRequiredHoursItem(ToDoItemDTO dto)
		{
			var approvalRequiredHoursItem = new ApprovalRequiredHoursItem()
			{
				Type = dto.Type,
				Surname = dto.Surname,
				FirstName = dto.FirstName,
				CreationDate = ParseStringToDate(dto.CreationDate, dto.CreationTime),
				RowID = dto.RowID,
                SubtitleLineTwo = dto.Subline,
				DateAsString = dto.DetailInfos[0].LineTwo,
				Purpose = dto.DetailInfos[0].LineThree
			};

			var timeBalanceList = new System.Collections.Generic.List<AdditonalInfo>();
			// Each balance line is added only when its label is non-empty, and a colon is appended
			// to it. For example, label "Balance" with value "2:30" gives "Balance:" and "2:30".
			if (!string.IsNullOrEmpty(dto.DetailInfos[0].LineFourLabel))
			{
				timeBalanceList.Add(new AdditonalInfo()
				{
					Label = dto.DetailInfos[0].LineFourLabel + ":",
					Value = dto.DetailInfos[0].LineFourValue
				});
			}
			if (!string.IsNullOrEmpty(dto.DetailInfos[0].LineFiveLabel))
			{
				timeBalanceList.Add(new AdditonalInfo()
				{
					Label = dto.DetailInfos[0].LineFiveLabel + ":",
					Value = dto.DetailInfos[0].LineFiveValue
				});
			}
			approvalRequiredHoursItem.TimeBalances = timeBalanceList;

			System.Collections.Generic.List<DetailElement> detailElements = new System.Collections.Generic.List<DetailElement>();

			// Elements typed "Kommentar" use the comment stack layout and get no icon; all others
			// map their Icon through GetIconName. A null list leaves an empty list, because this
			// list replaces DetailElements outright.
			dto.DetailElements?.ForEach((element) =>
			{
				if (element.Type == "Kommentar")
				{
					detailElements.Add(new DetailElement()
					{
						Title = element.Title,
						Subtitle = element.LineOne,
						Subtitle2 = element.LineTwo,
						StackLayoutCreation = StackLayoutCreator.CreateApprovalRequiredHoursCommentStackLayout
					});
				}
				else
				{
					detailElements.Add(new DetailElement()
					{
						ImageSource = GetIconName(element.Icon),
						Title = element.Title,
						Subtitle = element.LineOne,
						Subtitle2 = element.LineTwo
					});
				}
			});

			approvalRequiredHoursItem.DetailElements = detailElements;
			return approvalRequiredHoursItem;
		}

		/// <summary>
		/// Built like the hour-approval item, except that no element gets the comment layout; every
		/// element's icon goes through GetIconName.
		/// </summary>
		private static ToDoItem CreateTimeCorrectionItem(ToDoItemDTO dto)
		{
			var timeCorrectionItem = new TimeCorrectionItem()
			{
				Type = dto.Type,
				Surname = dto.Surname,
				FirstName = dto.FirstName,
				CreationDate = ParseStringToDate(dto.CreationDate, dto.CreationTime),
				RowID = dto.RowID,
				SubtitleLineTwo = dto.Subline, 
				DateAsString = dto.DetailInfos[0].LineTwo,
				Purpose = dto.DetailInfos[0].LineThree
			};

			var timeBalanceList = new System.Collections.Generic.List<AdditonalInfo>();
			if (!string.IsNullOrEmpty(dto.DetailInfos[0].LineFourLabel))
			{
				timeBalanceList.Add(new AdditonalInfo()
				{
					Label = dto.DetailInfos[0].LineFourLabel + ":",
					Value = dto.DetailInfos[0].LineFourValue
				});
			}
			if (!string.IsNullOrEmpty(dto.DetailInfos[0].LineFiveLabel))
			{
				timeBalanceList.Add(new AdditonalInfo()
				{
					Label = dto.DetailInfos[0].LineFiveLabel + ":",
					Value = dto.DetailInfos[0].LineFiveValue
				});
			}
			timeCorrectionItem.TimeBalances = timeBalanceList;

			System.Collections.Generic.List<DetailElement> detailElements = new System.Collections.Generic.List<DetailElement>();

			dto.DetailElements?.ForEach((element) =>
			{
				detailElements.Add(new DetailElement()
				{
					ImageSource = GetIconName(element.Icon),
					Title = element.Title,
					Subtitle = element.LineOne,
					Subtitle2 = element.LineTwo
				});
			});

			timeCorrectionItem.DetailElements = detailElements;
			return timeCorrectionItem;
		}

		/// <summary>
		/// Maps icon codes to image file names. ZKA1_blau and ZKA3_blau share one image, and an
		/// unknown or null code gives an empty name.
		/// </summary>
		private static string GetIconName(string iconDescription)
		{
			string iconName;
			switch (iconDescription)
			{
				case "ZKA1_blau":
					iconName = "TimeCorrections.png";
					break;
				case "ZKA1_grau":
					iconName = "TimeCorrections_grey.png";
					break;
				case "ZKA3_blau":
					iconName = "TimeCorrections.png";
					break;
				case "ZKA2_blau":
					iconName = "time_deleted.png";
					break;
				case "Ausreisser_blau":
					iconName = "AppReqHours.png";
					break;
				case "ZKA1_kommentar":
					iconName = "Bemerkung.png";
					break;
				default:
					iconName = "";
					break;

			}
			return iconName;
		}

		/// <summary>
		/// Reverses the space-separated words, e.g. "Doe John" becomes "John Doe". A null
		/// name throws.
		/// </summary>
		public static string GetNameInCorrectOrder(string name)
		{
			// names as surname and forename given in one string, with the result in forename and surname
			var nameCompilations = name.Split(' ');
			// Splits on single spaces, so repeated spaces yield empty words that survive as extra
			// inner spaces. For example, "A  B" becomes "B  A".
			var nameCompilationLength = nameCompilations.Length;
			if (nameCompilationLength > 0)
			{
				var sb = new System.Text.StringBuilder();
				// Walks from the last word to the first: "A B C" reads indexes 2, 1 and 0, giving
				// "C B A " before TrimEnd.
				for (int i = 1; i <= nameCompilationLength; i++)
				{
					sb.Append(nameCompilations[nameCompilationLength - i]);
					sb.Append(" ");
				}
				return sb.ToString().TrimEnd();
			}
			else
			{
				return "";
			}
		}
		
		/// <summary>
		/// Joins a dd-MM-yyyy date string and a time string, then parses them with the invariant
		/// culture against dateFormats. A null or empty date, or text no format matches, returns
		/// null.
		/// </summary>
		public static DateTime? ParseStringToDate(string dateAsString, string timeAsString = "00:00")
		{
			if (dateAsString?.Length > 0)
			{
                // The time is trimmed and split only so its hour part can be inspected; the
                // trimmed string itself is what gets appended.
                var timeTrimmed = timeAsString.Trim();
                var timeAsArray = timeTrimmed.Split(':');
                string convertString;
				// An hour of 24 ignores the minutes and becomes the last second of the same day:
				// "24:00" gives " 23:59:59".
				if ("24" == timeAsArray[0])
				{
                    convertString = dateAsString.Trim() + " 23:59:59";
                }
				else if (timeAsArray[0].Length == 1)
                {
                    // A one-digit hour gets a leading zero, so "7:30" becomes "07:30" and matches
                    // "HH:mm".
                    convertString = dateAsString.Trim() + " 0" + timeTrimmed;
				}
				else
				{
                    convertString = dateAsString.Trim() + " " + timeTrimmed;
				}
                
				// DateTimeStyles.None allows no extra whitespace, so only strings shaped exactly
				// like one of the dateFormats entries succeed.
				if (DateTime.TryParseExact(convertString, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime convertResult))
				{
					return convertResult;
				}
			}
			return null;
		}
    }
}
