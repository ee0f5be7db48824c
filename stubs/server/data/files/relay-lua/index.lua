-- lua/index.lua of "Relay board", a sample device of the stand-in catalog (stubs/server).
-- Four check boxes switch the relays (region 0, cells 0-3 of the device on the first serial
-- port); the catalog's firmware list is shown and the newest firmware is loaded into region 1.
UI_SetCaption("Relay board")
CORE_Print("Relay board " .. PLATFORMSETTINGS_GetLuaVersion() .. ", user " .. PLATFORMSETTINGS_GetUser())

local panel = UI_StackPanelCreate(UI_ROOT_GRID_HANDLE, { orientation = UI_VERTICAL })
local ports = FENNELIN_ComportList()
if ports.length == 0 then
  UI_LabelCreate(panel, { text = "No serial port" })
  return
end

local connection = FENNELIN_ConnectionCreate(FENNELIN_SERIAL_PORT, { port = ports[1] })
local relays = FENNELIN_RegionAdd(connection, { number = 0, offset = 0, length = 4, byteOrder16 = { 1, 0 }, byteOrder32 = { 3, 2, 1, 0 } })
local program = FENNELIN_RegionAdd(connection, { number = 1, offset = 0, length = 64, byteOrder16 = { 1, 0 }, byteOrder32 = { 3, 2, 1, 0 } })

for i = 0, 3 do
  UI_PropertyCheckBoxCreate(panel, { label = "Relay " .. (i + 1), valueChanged = function(handle, on)
    FENNELIN_WriteInt8(relays, i, on and 1 or 0)
    FENNELIN_DeviceUpdate(relays, i, 1, function(err)
      if err ~= nil then CORE_Log(err) end
    end)
  end })
end

local firmwares = FENNELIN_FirmwareList()
if firmwares ~= nil and firmwares.length > 0 then
  local newest = firmwares[firmwares.length]
  for i = 1, firmwares.length do
    UI_LabelCreate(panel, { text = firmwares[i].type .. " v" .. firmwares[i].version .. ": " .. firmwares[i].description })
  end
  UI_ButtonCreate(panel, { text = "Load firmware v" .. newest.version, click = function()
    FENNELIN_FirmwareLoad(connection, newest.id, program, nil, function(err)
      if err ~= nil then CORE_Log(err) return end
      -- The firmware is now in the region's copy; it is written to the device from there.
      FENNELIN_DeviceUpdate(program, function(err)
        CORE_Print(err or "Firmware loaded")
      end)
    end)
  end })
end
