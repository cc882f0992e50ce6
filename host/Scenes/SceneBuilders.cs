/*
 * Maps every scene name to the method that builds it, for both the TV side and the phone side.
 * Server names come from GetServerSceneName and client names from GetClientSceneName, each applied
 * to the same short mode name, so "Ice" gives one server entry and one client entry. Registering a
 * delegate does not call it, so RegisterAll builds no scene itself.
 */
using Frantics;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>Registers a builder for every scene the game loads by name, the TV's and the phone's.</summary>
    public static class SceneBuilders
    {
        /// <summary>
        /// options is captured by the Init, Customization and Splash lambdas. The object is read
        /// when each builder runs, not when it is registered, so any change made to it in between
        /// is seen by the builder.
        /// </summary>
        public static void RegisterAll(HostOptions options)
        {
            // Only builders that need options are wrapped in lambdas; every other builder is
            // passed as a method group.
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName(EssentialSceneNames.SCENE_INIT), () => InitScene.BuildServer(options));
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName(EssentialSceneNames.SCENE_CUSTOMIZATION), () => Cust.BuildServer(options));
            // The wrapper scene is built by Walk.
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName(EssentialSceneNames.SCENE_WRAPPER), Walk.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Jog"), Jog.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Bouncy"), Bouncy.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Chair"), Chair.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Heavy"), Heavy.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Psycho"), Psycho.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Kings"), Kings.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Lock"), Lock.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Bike"), Bike.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Flap"), Flap.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("End"), End.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Ice"), Ice.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Chu"), Chu.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Hot"), Hot.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Rocket"), Rocket.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Trappy"), Trappy.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Final"), Final.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Auction"), Auction.BuildServer);
            // Auction has two server builders, and the BC variant is registered under its own name
            // "AuctionBC".
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("AuctionBC"), Auction.BuildServerBC);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Prison"), Prison.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Pass"), Pass.BuildServer);
            Engine.RegisterScene(EssentialSceneNames.GetServerSceneName("Secret"), Secret.BuildServer);

            // Every server name above has a matching client registration below, although the two
            // lists are in a different order.
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName(EssentialSceneNames.SCENE_INIT), () => InitScene.BuildClient(options));
            // Splash is the only name with no server counterpart, and it is registered as
            // SCENE_SPLASH as is, without GetClientSceneName.
            Engine.RegisterScene(EssentialSceneNames.SCENE_SPLASH, () => InitScene.BuildSplash(options));
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName(EssentialSceneNames.SCENE_CUSTOMIZATION), Cust.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName(EssentialSceneNames.SCENE_WRAPPER), Walk.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Bouncy"), Bouncy.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Chair"), Chair.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Heavy"), Heavy.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Psycho"), Psycho.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Hot"), Hot.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Bike"), Bike.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Flap"), Flap.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("End"), End.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Ice"), Ice.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Chu"), Chu.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Kings"), Kings.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Lock"), Lock.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Rocket"), Rocket.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Trappy"), Trappy.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Jog"), Jog.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Final"), Final.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Auction"), Auction.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("AuctionBC"), Auction.BuildClientBC);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Prison"), Prison.BuildClient);
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Pass"), Pass.BuildClient);
            // A mode added to the game needs a line in each list, so that both sides have a
            // builder registered.
            Engine.RegisterScene(EssentialSceneNames.GetClientSceneName("Secret"), Secret.BuildClient);
        }
    }
}
