/*
 * Drives a two-step resource picker. Initialization fills Items with three localized type names
 * and an empty Resources list. Each new selection runs OnSelectedItemChanged: while Resources is
 * empty the selection is read as a type, stored resources of that type are loaded and Items is
 * replaced by their names. Once Resources holds entries, the selection is read as a name,
 * SelectedResource is set to the matching resource and the page is popped.
 */
using Infrastructure.Shared.Enums;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;

namespace StaffApp.Core.ViewModels.Questions.Helpers {
  public class SelectResourceViewModel : BasicNavigationViewModel
  {
    private const string personKey = "ResourceType_Person_Text";
    private const string vehicleKey = "ResourceType_Vehicle_Text";
    private const string materialKey = "ResourceType_Material_Text";

    private readonly IStore<List<Resource>> _resourceStore;

    public SelectResourceViewModel()
    {
      // Resolved from the shared Unity container, which lets the view model be built with no
      // arguments.
      _resourceStore = UnityConfig.Container.Resolve<IStorageFactory>().GetListStore<Resource>();
    }

    protected override Task OnInitializing()
    {
      Page.Title = Localizations["Resource_SelectResource_Text"];
      Items = new[] { Localizations[personKey], Localizations[vehicleKey], Localizations[materialKey] };
      Resources = new List<Resource>();
      return Task.CompletedTask;
    }

    private List<Resource> resources;
    public List<Resource> Resources
    {
      get
      {
        return resources;
      }
      set
      {
        if (Equals(resources, value))
        {
          return;
        }

        resources = value;
        OnPropertyChanged();
      }
    }

    private Resource selectedResource;
    public Resource SelectedResource
    {
      get
      {
        return selectedResource;
      }
      set
      {
        if (Equals(selectedResource, value))
        {
          return;
        }

        selectedResource = value;
        OnPropertyChanged();
      }
    }

    private string[] items;
    public string[] Items
    {
      get
      {
        return items;
      }
      set
      {
        if (Equals(items, value))
        {
          return;
        }

        items = value;
        OnPropertyChanged();
      }
    }

    private string selectedItem;
    public string SelectedItem
    {
      get
      {
        return selectedItem;
      }
      set
      {
        // Ordinal comparison, so picking the same string again does not rerun the handler.
        if (string.Equals(selectedItem, value, StringComparison.Ordinal))
        {
          return;
        }

        selectedItem = value;
        // The async void handler is not awaited; it runs up to its first await, and then the
        // setter raises PropertyChanged while the load or pop may still be running.
        OnSelectedItemChanged();
        OnPropertyChanged();
      }
    }

    protected async void OnSelectedItemChanged()
    {
      try
      {
        // An empty list marks the first step. For example, with stored [Van (Vehicle), Anna
        // (Person)], picking the vehicle text gives Resources [Van] and Items ["Van"]; picking
        // "Van" next sets SelectedResource to Van and pops.
        if (!Resources.Any())
        {
          var resources = await _resourceStore.Load();
          ResourceTypeEnum? selectedType = null;
          if (SelectedItem == Localizations[personKey])
          {
            selectedType = ResourceTypeEnum.Person;
          }
          else if (SelectedItem == Localizations[vehicleKey])
          {
            selectedType = ResourceTypeEnum.Vehicle;
          }
          else if (SelectedItem == Localizations[materialKey])
          {
            selectedType = ResourceTypeEnum.Material;
          }

          // Text matching none of the three names leaves selectedType null and Resources empty, so
          // the alert below shows.
          if(selectedType != null)
          {
            Resources = resources.Where(x => x.Type == selectedType).ToList();
          }

          if (Resources.Any())
          {
            Items = Resources.Select(x => x.Name).ToArray();
          }
          else
          {
            // Resources stays empty, so Items keeps the type names and the next pick is again read
            // as a type.
            await DisplayAlert("", Localizations["AddResource_NoResourcesFound_Text"], null, Localizations["OK_Text"]);
          }

        }
        else
        {
          // Takes the first resource with that name; if none matches, SelectedResource becomes
          // null and the page still pops.
          SelectedResource = Resources.FirstOrDefault(x => x.Name == SelectedItem);

          await Navigation.PopAsync();
        }
      }
      catch (Exception ex)
      {
        // Failures in loading, alerting or navigation are logged, reported to App Center and shown
        // as a generic alert, so they do not escape the async void handler.
        Log.Warning(ex, $"Error OnSelectedItemChanged in {GetType().FullName}");
        var properties = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Type", GetType().FullName },
                };
        Crashes.TrackError(ex, properties);

        await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
      }
    }
  }

}
